/*
 * Minimap panel of the trip status UI. SetSpotStatus restyles every child Image named "minimap_"
 * plus a spot id according to that spot's state in TripSingleton, and counts found and visited
 * spots. It then moves the car pointer to a normalized car position scaled to this panel's rect
 * and writes localized count labels.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Naninovel;
using Naninovel.UI;
using TMPro;

namespace Peldavo 
{
  public class YuleTripStateUIManager : CustomUI
  {       
    private Sprite foundSprite;
    private Sprite visitSprite;

    public GameObject FoundText;
    public GameObject VisitText;    
    private RectTransform carPointer;
    
    /// <summary>
    /// Sprites are loaded from Resources once. Images of unfound spots keep their own sprite.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        this.foundSprite = Resources.Load<Sprite>("TripResource/UI/map_btn_not_visit");
        this.visitSprite = Resources.Load<Sprite>("TripResource/UI/map_btn_visited2");
    }
    
    public void SetSpotStatus(Vector3 carPosNormal)
    {
        

      // An image named "minimap_abc" maps to spot "abc". Visited spots also count as found, and
      // only "minimap_" images count toward the total.
      Image[] ImageArray = this.gameObject.GetComponentsInChildren<Image>();
      
      int countFound = 0;
      int countVisit = 0;
      int countTotalSpots = 0;
      foreach (Image img in ImageArray) 
      {
        if (img.name.StartsWith("minimap_")) {
          string sname = img.name.Replace("minimap_","");
          NodeState state = TripSingleton.Instance.GetSpotState(sname);
          if (state == NodeState.FOUND) {
            img.sprite = foundSprite;            
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1.0f);
            img.transform.localScale = new Vector3(0.65f,0.65f,0.0f);
            countFound += 1;
          } else if (state == NodeState.VISIT) {
            img.sprite = visitSprite;
            img.color = new Color(img.color.r, img.color.g, img.color.b, 1.0f);
            img.transform.localScale = new Vector3(0.65f,0.65f,0.0f);
            countVisit += 1;
            countFound +=1;
          } else {          
            img.color = new Color(img.color.r, img.color.g, img.color.b, 0.5f);            
            img.transform.localScale = new Vector3(0.3f,0.3f,0.0f);
          }
          countTotalSpots +=1;
          Debug.Log(img.name);
        }
      }
      //update car pointer
      SetCarPointer(carPosNormal);
      //Update Found/Visit label text
      SetFoundText(countFound, countVisit, countTotalSpots);
    }

    /// <summary>
    /// Returns early without touching the labels if either text object, the text service or either
    /// localized record is missing. Otherwise a label reads, for example, "label : 4/10".
    /// </summary>
    public void SetFoundText(int countFound, int countVisit, int totalSpots) {

      if (FoundText == null || VisitText == null)
      {
        Debug.LogError($"txt component null {FoundText}/{VisitText}");
        return;
      }
      var textManager = Engine.GetService<ITextManager>();
      if (textManager == null) 
      {
        Debug.LogError("textManager = Engine.GetService<ITextManager>(); null ");
        return;
      }
      var foundRateDesc = textManager?.GetRecordValue("FoundCount","CustomVariables");
      var visitRateDesc = textManager?.GetRecordValue("VisitCount","CustomVariables");
      if (foundRateDesc == null || visitRateDesc == null) {      
        Debug.LogError($"label text null (FoundRateDesc:{foundRateDesc}) (VisitRateDesc:{visitRateDesc})");
        return;
      }
      string foundText = $"{foundRateDesc} : {countFound}/{totalSpots}";
      string visitText = $"{visitRateDesc} : {countVisit}/{totalSpots}";

      FoundText.GetComponent<TextMeshProUGUI>().text = foundText; 
      VisitText.GetComponent<TextMeshProUGUI>().text = visitText; 

    }

    /// <summary>
    /// Scales normalized x and y by this panel's rect size. For example, (0.25, 0.5) on an 800×600
    /// rect gives (200, 300).
    /// </summary>
    public Vector3 convertToCanvasPositionFromNormalVector(Vector3 pos)
    {      
      RectTransform canvasRt = this.gameObject.GetComponent<RectTransform>();      
      return new Vector3(pos.x * canvasRt.rect.width, pos.y * canvasRt.rect.height, 0 );
    }

    /// <summary>
    /// The CarPointer child is searched for once and cached. Until it is found, every call searches
    /// again and logs an error.
    /// </summary>
    public void SetCarPointer(Vector3 carPosNormal) {

      if (carPointer == null) {

        foreach (RectTransform rt in this.gameObject.GetComponentsInChildren<RectTransform>()) 
        {
          if (rt.name == "CarPointer") {
            carPointer = rt;
            break;
          }
        }
      }
      if (carPointer == null) {
        Debug.LogError("Pointer Animator is null. [CarPointer] not found");
        return;
      }
      Vector3 car = convertToCanvasPositionFromNormalVector(carPosNormal);
      if (Logger.isDebugEnabled) Debug.Log($"change minimap car pos {carPointer.anchoredPosition} to {car}");
      carPointer.anchoredPosition = new Vector2(car.x, car.y);
    
    }

}
}
