using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Cysano
{
    /// <summary>
    /// The splash's loading bar; it follows the ProgressLoading messages and never moves back.
    /// </summary>
    public class Loading : MonoBehaviour
    {
        public static Loading instance;

        [SerializeField]
        private Image loadingBar;

        private void Awake()
        {
            instance = this;
            loadingBar.fillAmount = 0;
            MessageBus.Subscribe(MessageBusType.ProgressLoading, OnProgress);
        }

        private void OnProgress(Message message)
        {
            if (this == null)
            {
                MessageBus.Unsubscribe(MessageBusType.ProgressLoading, OnProgress);
                return;
            }
            loadingBar.fillAmount = Mathf.Max(loadingBar.fillAmount, System.Convert.ToSingle(message.data) / 100f);
        }

        public void LoadGameScene(string sceneName)
        {
            AudioManager.Instance.StopBackgroundSong();
            SceneManager.LoadScene(sceneName);
        }
    }
}
