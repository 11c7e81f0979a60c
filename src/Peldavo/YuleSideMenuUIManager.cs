/*
 * Side menu UI that hides the adventure control panel whenever it is shown in trip mode and shows
 * it otherwise. OnHideMenu does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Naninovel;
using Naninovel.UI;
using TMPro;

namespace Peldavo 
{
  public class YuleSideMenuUIManager : CustomUI
  {

    public GameObject AdvControlPanel;

    public void OnShowMenu()
    {
        if (TripSingleton.Instance.Wrapper.isInTripMode) 
        {
          AdvControlPanel?.gameObject.SetActive(false);
        } else {
          AdvControlPanel?.gameObject.SetActive(true);
        }
        
    }

    public void OnHideMenu()
    {  

    }
}
}
