/*
 * UI popup that, each time it is enabled, sizes itself to 40% of screen width and 8% of screen
 * height, recentres, and slides up to y 160 over 0.5 seconds before hiding. The extension methods
 * change one axis of sizeDelta and keep the other.
 */
using UnityEngine;
using DG.Tweening;

namespace Cysano
{
    public class BonusScore : MonoBehaviour
    {
        private void OnEnable()
        {
            GetComponent<RectTransform>().SetWidth(Screen.width * .4f);
            GetComponent<RectTransform>().SetHeight(Screen.height * .08f);
            GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            GetComponent<RectTransform>().DOAnchorPosY(160, 0.5f).OnComplete(() => 
            {
                gameObject.SetActive(false);
            });
        }
    }
}

public static class RectTransformExtensions
{
    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }
}
