/*
 * Opens ExampleWindow through its static OpenWindow call when this component starts.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
    void Start()
    {
        ExampleWindow.OpenWindow();
    }
}
