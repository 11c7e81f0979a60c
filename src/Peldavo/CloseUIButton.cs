/*
 * CloseUI makes the game interactable again by setting TripSingleton's shared flag.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Peldavo
{
    public class CloseUIButton : MonoBehaviour
    {
        public void CloseUI()
        {
            TripSingleton.Instance.isGameInteractable = true;
        }
    }
}
