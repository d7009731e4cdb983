/*
 * Sets the Unity layer of every object in the children array to one index.
 */
using UnityEngine;

public class ChangeChildLayer : MonoBehaviour
{
    public GameObject[] children;

    public void ChangeLyer(int layerIndex)
    {
        for (int i = 0; i < children.Length; i++)
        {
            children[i].layer = layerIndex;
        }
    }
}
