/*
 * Unity panel with back and final-results buttons; Show toggles its GameObject's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionPanel : MonoBehaviour
{
    public Button backButton;

    public Button finalResultsButton;

    public void Show(bool enable)
    {
        gameObject.SetActive(enable);
    }
}
