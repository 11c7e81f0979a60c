/*
 * Drives the trip map scene. On enable it fills unassigned scene references by tag or object name
 * and indexes road and spot nodes by GameObject name. A coroutine then waits for the Naninovel
 * engine and TripSingleton before it restores or defaults the saved state, places the car and
 * shows only the nodes allowed at the player's level. UpdateTripStatus redraws the progress bars,
 * calendar and map brightness, then runs the ordered event checks and starts the script named by
 * the first check that returns one. UIs opened through ShowNaniUI freeze map interaction while
 * visible, and OnDisable undoes the subscriptions, trip mode and event checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Naninovel;
using Naninovel.UI;
using DG.Tweening;

public enum Fx
{
    greyscale,
    sepia,
    negative
}
/// <summary>
/// Members are numbered 1, 2 and 3. UpdateTripStatus compares the selected locale string with the
/// member names, not the numbers.
/// </summary>
public enum LOCALES {
  ja = 1,
  ko,
  en
}

namespace Peldavo {   
    
  /// <summary>
  /// Progress of a single spot. countFoundVisit counts VISIT as both found and visited.
  /// </summary>
  public enum NodeState
  {
      NOT_FOUND,
      FOUND,
      VISIT,
  }
  /// <summary>
  /// Story stages with gapped values. InitTripSingletonCarState reads NONE in the saved state as
  /// "no save loaded".
  /// </summary>
  public enum Level
  {
    NONE = 0,//Default
    PROLOGUE01 = 1,
    PROLOGUE02 = 3,
    PROLOGUE03 = 5,
    PROLOGUE04 = 6,
    SOLO = 10,
    THULE = 50,
    MEMORIAL = 80,
  }
  public enum NodeType
  {
    ROAD,
    SPOT
  }

  public class TripStateManager : MonoBehaviour
  {

    /// <summary>
    /// Argument handed to every event check. It carries the live shared state plus the car player's
    /// control flag, and the prologue and solo checks need that flag set before they fire.
    /// </summary>
    public class EventStateWrapper 
    {
        public GameStateWrapper state {get;set;}
        public bool isPlayerControllFired {get;set;} = false;

    }

    /// <summary>
    /// Ordered event checks. Each returns a Naninovel script name to start, or null, and
    /// UpdateTripStatus stops at the first non-null result.
    /// </summary>
    private List<Func<EventStateWrapper,string>> eventList = new();
    
    public static string CURRENT_ROAD_VAR_NAME = "current_road";
    public static string START_ROAD = "sw_49";
    public static string START_DATE = "2025-12-08T14:00:00Z";
    public static string LAST_DATE = "2025-12-19T15:00:00Z";
    /// <summary>
    /// Parsed from LAST_DATE in Awake. CheckLastDay compares the trip clock with it.
    /// </summary>
    private DateTime lastDate; 

    public GameObject car;
    public GameObject uiCanvas;
    public GameObject[] spotNodes;
    public GameObject[] roadNodes;
    public GameObject[] baseRoads;
    public SpriteRenderer bg;
    public SpotNodeController[] spotNodeCons;
    public Camera tripCamera;
    public GameObject FoundProgress;
    public GameObject VisitProgress;    
    public TextMeshProUGUI CalendarDayText;    
    public TextMeshProUGUI CalendarMonthText;    
    public TextMeshProUGUI CalendarTimeText;    
    public TextMeshProUGUI ProgressText;
    public GameObject CoverArea;

    public float mapWidth;
    public float mapHeight;
    /// <summary>
    /// Node controllers keyed by GameObject name, filled from the spot and road nodes. A later node
    /// with the same name replaces an earlier one, and GetRoadPosition looks roads up here.
    /// </summary>
    private Dictionary<string,INodeController> nodeMap = new();
    
    public ICustomVariableManager variableManager;
    public IUIManager uiManager;
    public ILocalizationManager localizeManager;
    public ITextManager textManager;
    public IScriptManager scriptManager;  
    public IUnlockableManager unlockableManager;

    /// <summary>
    /// Cached by UpdateTripStatus before the event checks run, so CheckCompleteMap sees the current
    /// counts.
    /// </summary>
    private int foundCount;
    private int visitCount;

    /// <summary>
    /// Awake runs before OnEnable, so only an inspector-assigned spot array is counted here.
    /// InitSpotNodeController repeats the count after OnEnable may have found spots by tag.
    /// </summary>
    public void Awake() {
      lastDate = DateTime.Parse(LAST_DATE);
      if (spotNodes != null) {
        TripSingleton.Instance.setTotalSpots(spotNodes.Length);
      }
    }

    /// <summary>
    /// Builds spotNodeCons from spotNodes, taking each controller's state from TripSingleton by its
    /// nodeid.
    /// </summary>
    public void InitSpotNodeController()
    {
      List<SpotNodeController> spotCon = new List<SpotNodeController>(spotNodes.Length);
      foreach (GameObject node in spotNodes) {
        SpotNodeController con = node.GetComponent<SpotNodeController>();
        con.state = TripSingleton.Instance.GetSpotState(con.nodeid);
        spotCon.Add(con);
      }
      spotNodeCons = spotCon.ToArray();
      if (spotNodes != null) {
        TripSingleton.Instance.setTotalSpots(spotNodes.Length);
      }
    }

    public void InitNodeMap(GameObject[] nodes)
    {
      foreach (var n in nodes){
        INodeController ctrl = n.GetComponent<INodeController>();
        nodeMap[n.name] = ctrl;
      }

    }

    /// <summary>
    /// The manager sits on the car object itself. Any reference left empty in the inspector is
    /// looked up by tag or by object name.
    /// </summary>
    void OnEnable()
    {
      car = this.gameObject;
      if (spotNodes == null) {
        spotNodes = GameObject.FindGameObjectsWithTag("SPOT");
      }
      if (roadNodes == null)
      {
        roadNodes = GameObject.FindGameObjectsWithTag("ROAD");
      }
      if (baseRoads == null) {
        baseRoads = GameObject.FindGameObjectsWithTag("BASEROAD");
      }
      if (uiCanvas == null) {
        uiCanvas = GameObject.Find("UICanvas");
      }
      if (FoundProgress == null)
      {
        FoundProgress = GameObject.Find("FoundProgress");
      }
      if (VisitProgress == null)
      {
        VisitProgress = GameObject.Find("VisitProgress");
      }
      if (bg == null)
      {
        bg = GameObject.Find("map_2560")?.GetComponent<SpriteRenderer>();
      } 
      if (CalendarDayText == null)
      {
        CalendarDayText = GameObject.Find("CalendarDayText").GetComponent<TextMeshProUGUI>();
      }
       if (CalendarMonthText == null)
      {
        CalendarMonthText = GameObject.Find("CalendarMonthText").GetComponent<TextMeshProUGUI>();
      }
      if (CalendarTimeText == null)
      {
        CalendarTimeText = GameObject.Find("CalendarTimeText").GetComponent<TextMeshProUGUI>();
      }
      if (ProgressText == null) {
        ProgressText = GameObject.Find("ProgressText").GetComponent<TextMeshProUGUI>();
      }
      if (CoverArea == null) {
        CoverArea = GameObject.Find("CoverArea");
      }
      if (tripCamera == null) {
        tripCamera = GameObject.Find("TripCamera").GetComponent<Camera>();
      }
      FoundProgress.SetActive(false);
      VisitProgress.SetActive(false);
      tripCamera.gameObject.SetActive(true);

      // The map size in world units is what GetCarPositionNormal divides the car position by.
      if (bg != null) {
        // get the map size
        mapWidth = bg.bounds.size.x;
        mapHeight = bg.bounds.size.y;
        Debug.Log($"Get Map width {mapHeight} / {mapWidth}");
      }
      
      // The node map and spot controllers are built synchronously here. Services and saved state
      // only arrive later, in Init.
      InitNodeMap(spotNodes);
      InitNodeMap(roadNodes);
      InitSpotNodeController();
      StartCoroutine(Init());
      
    }

      /// <summary>
      /// uiManager and localizeManager are only assigned once Init reaches the engine services, so
      /// an early disable skips those unsubscribes.
      /// </summary>
      void OnDisable()
      {
        Debug.Log($"Save before exit..." + TripSingleton.Instance.Wrapper.ToString());      
        if (uiManager != null) 
        {      
            if (uiManager.GetUI<Naninovel.UI.ISettingsUI>() != null) {
              uiManager.GetUI<Naninovel.UI.ISettingsUI>().OnVisibilityChanged -= HandleNaniUIVisible;
            }
             if (uiManager.GetUI<Naninovel.UI.ISaveLoadUI>() != null) {
              uiManager.GetUI<Naninovel.UI.ISaveLoadUI>().OnVisibilityChanged -= HandleNaniUIVisible;
            }
            // Removes OnUIChanged from each of the four UI kinds that the ShowNani methods can
            // subscribe.
            foreach (var ui in new IManagedUI[] { uiManager.GetUI<ISettingsUI>(), uiManager.GetUI<YuleSideMenuUIManager>(), uiManager.GetUI<ISaveLoadUI>(), uiManager.GetUI<YuleTripStateUIManager>() }) {
              if (ui != null) ui.OnVisibilityChanged -= OnUIChanged;
            }
        }
        
        if (TripSingleton.Instance.Wrapper.isInTripMode) {
          TripSingleton.Instance.Wrapper.isInTripMode = false;
        }
        if (localizeManager != null) {
          localizeManager.OnLocaleChanged -= HandleLanguageChanged;
        }
        DisableEventTrigger();
      }    


    /// <summary>
    /// Polls every half second, first for Engine.Initialized and then for
    /// TripSingleton.Initialized, before it fetches services.
    /// </summary>
    public IEnumerator Init()
    {
      while (!Engine.Initialized) {
        yield return new WaitForSeconds(0.5f);
      }
      Debug.Log("naninovel Engine init complete");

      //wait for singleton init
      while (!TripSingleton.Instance.Initialized)
      {
        yield return new WaitForSeconds(0.5f);
      }
      Debug.Log("TripSingleton init complete");
      variableManager = Engine.GetService<ICustomVariableManager>();
      uiManager = Engine.GetService<IUIManager>();
      scriptManager = Engine.GetService<IScriptManager>();
      unlockableManager = Engine.GetService<IUnlockableManager>();
      uiCanvas.SetActive(true);
      uiManager.GetUI<Naninovel.UI.ISettingsUI>().OnVisibilityChanged += HandleNaniUIVisible;
      uiManager.GetUI<Naninovel.UI.ISaveLoadUI>().OnVisibilityChanged += HandleNaniUIVisible;
      localizeManager = Engine.GetService<ILocalizationManager>();
      textManager = Engine.GetService<ITextManager>();
      localizeManager.OnLocaleChanged += HandleLanguageChanged;

      // Order matters. The default state must exist before positioning, and the event checks are
      // registered before InitTripProgressBar, whose UpdateTripStatus call runs them. The prologue
      // and solo checks stay silent until player control has fired.
      InitTripSingletonCarState();
      // TripScene is only loaded for trip mode; the old map's OnDisable cleared the flag.
      TripSingleton.Instance.Wrapper.isInTripMode = true;
      InitSpotAndCarPositionFromSave();
      InitEventTrigger();
      InitTripProgressBar();
      SetCoverArea(false);
  } 

  /// <summary>
  /// Hides the trip camera while the settings or save/load UI is shown, and restores it on hide.
  /// </summary>
  private void HandleNaniUIVisible(bool visible)
      {
        if (visible) {
            tripCamera.gameObject.SetActive(false);
        } else {
            tripCamera.gameObject.SetActive(true);
        }
      }

      /// <summary>
      /// Redraws labels and calendar in the new culture only while trip mode is set.
      /// </summary>
      private void HandleLanguageChanged(string selectedLanguage)
      {
         if (TripSingleton.Instance.Wrapper.isInTripMode) {
            Debug.Log($"TripUI Lang changing... ");
            UpdateTripStatus();
        } else {
            Debug.Log("TripUI Lang change skipped. not in trip mode");
        }
      }

      /// <summary>
      /// Each node must carry an IInteractController. Nodes not allowed at the current level are
      /// deactivated, and allowed ones are activated.
      /// </summary>
      private void SetNodeVisible(GameObject[] nodes) {
        Level playerLevel = TripSingleton.Instance.GetLevel();
        foreach (GameObject r in nodes)
        {
          IInteractController nodeController = r.GetComponent<IInteractController>();
            r.SetActive(nodeController.IsAllowLevel(playerLevel));
          }
      }


      /// <summary>
      /// A saved level of NONE means nothing was loaded, so the whole shared wrapper is replaced
      /// with GetDefaultState.
      /// </summary>
      private void InitTripSingletonCarState()
      {
        if (TripSingleton.Instance.Wrapper.playerLevel == Level.NONE)
        {
          Debug.Log($"Load data not found (singleton is default value) init default state...");
          TripSingleton.Instance.Wrapper = GetDefaultState();
        }
      }

      /// <summary>
      /// Spot states here are fetched by GameObject name, whereas InitSpotNodeController uses
      /// nodeid.
      /// </summary>
      private void InitSpotAndCarPositionFromSave() {
        var state = TripSingleton.Instance.Wrapper;
        foreach (GameObject sp in spotNodes) {   
          SpotNodeController c = sp.GetComponent<SpotNodeController>();       
          c.state = TripSingleton.Instance.GetSpotState(sp.name);
        } 
        SetNodeVisible(roadNodes);
        SetNodeVisible(spotNodes);
        SetNodeVisible(baseRoads);
        SetCarPosition(state);
        
    }
      /// <summary>
      /// Vector3.zero counts as "no saved position". In that case the car goes to its saved road
      /// node, and that position is written back into the singleton's wrapper. SendMessage
      /// tolerates a missing receiver.
      /// </summary>
      public void SetCarPosition(GameStateWrapper wrapper)
      {          
          Vector3 pos = wrapper == null ? Vector3.zero : wrapper.carPosition;          
          if (pos == Vector3.zero)
          {
            var roadid = wrapper?.roadNodeId;
            Debug.Log($"current road : {roadid}");
            pos = GetRoadPosition(roadid);
            TripSingleton.Instance.Wrapper.carPosition = pos;
          } 
          else 
          {
            Debug.Log($"current car position : {pos}");
          }
          car.SendMessage("SetPositionImmediately", pos, SendMessageOptions.DontRequireReceiver);
      }

      /// <summary>
      /// Falls back twice. A null or unknown id becomes START_ROAD, and if that node is absent too,
      /// a fixed world point is returned.
      /// </summary>
      public Vector3 GetRoadPosition(string roadid)
      {
        if (roadid == null || !nodeMap.ContainsKey(roadid)) {
          Debug.LogError($"Road id not found , set default start position {START_ROAD}");
          roadid = START_ROAD;
        }

          if (nodeMap.ContainsKey(roadid)) {
            return nodeMap[roadid].gameObject.transform.position;
          }
          Vector3 startPos = new Vector3(-9.7f,-6.4f,0);
          Debug.LogError($"Road id not found : [{roadid}] set default pos : {startPos}");
          return startPos;
      }

    public void InitTripProgressBar() {
        FoundProgress.SetActive(true);
        VisitProgress.SetActive(true);
        
        UpdateTripStatus();
    }

   public void UpdateTripStatus() {
        ProgressBarPro foundpb = FoundProgress.GetComponent<ProgressBarPro>();
        ProgressBarPro visitpb = VisitProgress.GetComponent<ProgressBarPro>();
        int totalSpots = spotNodeCons.Length;
        // Example: spot states VISIT, FOUND and NOT_FOUND give [2, 1] against 3 spots.
        int[] countTotal = countFoundVisit();   
        foundCount = countTotal[0];
        visitCount = countTotal[1];
        foundpb.SetValue(countTotal[0], totalSpots, false);
        visitpb.SetValue(countTotal[1], totalSpots, false);
        Debug.Log($"Total Spot : {totalSpots} Found : {countTotal[0]} , Visit {countTotal[1]}");
        Debug.Log($"Total Percent : Found : {foundpb.Value} , Visit {visitpb.Value}");
        Debug.Log($"Total level : {TripSingleton.Instance.GetLevel()}");

        var locale = localizeManager?.SelectedLocale;
        var foundLabel = textManager?.GetRecordValue("FoundRate", "CustomVariables");
        var visitLabel = textManager?.GetRecordValue("VisitRate", "CustomVariables");
        // Each bar value is multiplied by 100 and rounded to a whole percent for the label.
        int foundPercent = (int) Math.Round(foundpb.Value * 100f);
        int visitPercent = (int) Math.Round(visitpb.Value * 100f);
        Debug.Log($"{locale} - {foundLabel}");

        DateTime dt = TripSingleton.Instance.getCurrentDatetime();
        Debug.Log($"Total Time : {dt}");
        
        // The locale strings "ja", "ko" and "en" pick matching cultures, and any other locale
        // keeps the invariant culture. The "tt hh:mm" pattern gives a 12-hour time with the
        // culture's AM/PM designator.
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        if (locale == LOCALES.ja.ToString()) 
        {
          culture = System.Globalization.CultureInfo.GetCultureInfo("ja-JP");
        }
        if (locale == LOCALES.ko.ToString()) 
        {
          culture = System.Globalization.CultureInfo.GetCultureInfo("ko-KR");          
        } else if (locale == LOCALES.en.ToString()) 
        {
          culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
        }
        
        Debug.Log(culture);
        ProgressText.text = string.Format("{0}:{1}%, {2}:{3:d}%", foundLabel, foundPercent, visitLabel, visitPercent);

        // At THULE the calendar shows "?" and the map tint is reset to plain white instead of the
        // time-based brightness.
        if (TripSingleton.Instance.Wrapper.playerLevel == Level.THULE) 
        {
          CalendarDayText.text = "?";
          CalendarMonthText.text = "?";
          CalendarTimeText.text = "?";
          bg.color = new UnityEngine.Color(1,1,1,1);
        }
        else 
        {
          CalendarDayText.text = dt.Day.ToString();
          CalendarMonthText.text = dt.ToString("MMM",culture);
          CalendarTimeText.text = dt.ToString("tt hh:mm",culture);
          ChangeBrightness(dt);
        }

        // Every check gets the same snapshot. Only the first script found is loaded and later
        // checks are not called, so CheckNight's clock reset happens only when the checks before
        // it return null.
        if (eventList != null && eventList.Count > 0) 
        { 
            EventStateWrapper wrapper = new EventStateWrapper 
            {
               state = TripSingleton.Instance.Wrapper,
               isPlayerControllFired = car.GetComponent<CarPlayer>().isPlayerControllFired()
            };

            foreach (var evt in eventList) 
            {
                string firedEvent = evt(wrapper);
                if (firedEvent != null) {
                  loadNaninovelScript(firedEvent); 
                  return;
                } 
            }

        }
   }

    /// <summary>
    /// Because this is async void, callers continue immediately. Loading or mode-switch failures
    /// are caught and logged here.
    /// </summary>
    public async void  loadNaninovelScript(string scriptname) {

        try {
          await scriptManager.LoadScriptAsync(scriptname);
          await new SwitchToNovelMode{ScriptName = scriptname}.ExecuteAsync();

        } catch (Exception ex) {
          Debug.LogError($"Script not found : {scriptname}");
          Debug.LogError(ex.Message);
        }
   }

   public int[] countFoundVisit() {

      int[] retCount = new int[2];
      foreach (var con in spotNodeCons) 
      {        
        if (con.state == NodeState.VISIT) {
          retCount[0] +=1;
          retCount[1] +=1;
        } else if (con.state == NodeState.FOUND) {
          retCount[0] +=1;
        }
      }
      return retCount;
   }
   
   

   /// <summary>
   /// Enables or disables the cover's sprite and its collider together.
   /// </summary>
   public void SetCoverArea(bool b) {
    if (CoverArea == null) {
      Debug.LogError($"CoverArea not found : {b}");
      return;
    }
    SpriteRenderer spr = CoverArea.GetComponent<SpriteRenderer>();
    spr.enabled = b;
    Collider2D col = CoverArea.GetComponent<Collider2D>();
    col.enabled = b;
   }
   /// <summary>
   /// Unsubscribing first keeps a single OnUIChanged subscription per UI, even when that UI is
   /// shown repeatedly.
   /// </summary>
   public T ShowNaniUI<T>() where T : class, IManagedUI

   {
       var ui = uiManager.GetUI<T>();
       if (ui == null) {
        Debug.LogError($"UI Not found : {typeof(T)}");
        return null;
       }
       if (Logger.isDebugEnabled) Debug.Log($"Show UI : {typeof(T)}");
       // Subscribe for freeze/unfreeze
       ui.OnVisibilityChanged -= OnUIChanged;       
       ui.OnVisibilityChanged += OnUIChanged;
       ui.Show();
       return ui;
   }

   /// <summary>
   /// While the UI is visible, map interaction is disabled, the cover is on and the trip canvas is
   /// hidden. Hiding the UI reverses all three.
   /// </summary>
   public void OnUIChanged(bool visible) {
    if (Logger.isDebugEnabled) Debug.Log($"OnUiChanged : {visible}");
    TripSingleton.Instance.isGameInteractable = !visible;
    if (CoverArea != null) {
      SetCoverArea(visible);
    }
    if (uiCanvas != null) {
      uiCanvas.SetActive(!visible);
    }
   }

   public void ShowNaniSettingUI() {
      ShowNaniUI<ISettingsUI>();    
   }
     public void ShowNaniMenuUI() {
      ShowNaniUI<YuleSideMenuUIManager>();    
   }

    /// <summary>
    /// The presentation mode is set on the returned UI after Show has been called.
    /// </summary>
    public void ShowNaniSaveUI() {
      var saveui = ShowNaniUI<ISaveLoadUI>();    
        saveui.PresentationMode = SaveLoadUIPresentationMode.Load;
   }
   public void ShowNaniTripStateUI(){
         var statusUI = ShowNaniUI<YuleTripStateUIManager>();  
        statusUI.SetSpotStatus(GetCarPositionNormal());
   }

   /// <summary>
   /// Divides by the map size measured in OnEnable. For example, car x 5 on a 20-wide map gives
   /// 0.25.
   /// </summary>
   public Vector3 GetCarPositionNormal() {
      Vector3 carPos = car.transform.position;
      Vector3 carPosNormal = new Vector3(carPos.x / mapWidth,carPos.y / mapHeight,0f);
      return carPosNormal;
   }
    /// <summary>
    /// START_DATE is parsed with RoundtripKind, so the trailing Z yields a UTC time before it is
    /// converted to a Unix timestamp. The level is taken from the CarPlayer component.
    /// </summary>
    public GameStateWrapper GetDefaultState() {    
      
        var tempDate = DateTime.Parse(START_DATE, null, System.Globalization.DateTimeStyles.RoundtripKind);     
        return new GameStateWrapper {
            isInTripMode = true,
            roadNodeId = START_ROAD,
            carPosition = GetRoadPosition(START_ROAD),
            playerLevel = car.GetComponent<CarPlayer>().playerLevel,            
            dateTimeUnixTimestampSecond = TripSingleton.convertToTimestamp(tempDate)
        };
   }

    /// <summary>
    /// Brightness peaks at 13:00 and drops 0.2 per hour away from it: 13 gives 1.0, 11 gives 0.6,
    /// and 9 or 17 give 0.2. Hours outside 9 to 17 use 0.1. Alpha is kept, and the tint fades over
    /// half a second.
    /// </summary>
    public void ChangeBrightness(DateTime dt) {
        float f = 0.1f;
        int hour = dt.Hour;
        if (9 <= hour && hour <= 17 ) {
            int h = Math.Abs(13 - hour);
                f = 1.0f - ( h * 0.2f);
        }
        Debug.Log($"Brightness : {f}");
        var v = new Color(f, f, f, bg.color.a);
        bg.DOColor(v, 0.5f);
    }


    public void DisableEventTrigger() {
        Debug.Log("Remove all event trigger");
        eventList.Clear();
    }

    /// <summary>
    /// Registration order is the priority order UpdateTripStatus uses.
    /// </summary>
    public void InitEventTrigger() {
      Debug.Log("Init all event trigger");
      eventList.Add(CheckPrologue);
      eventList.Add(CheckLastDay);
      eventList.Add(CheckCompleteMap);
      eventList.Add(CheckNight);
      eventList.Add(CheckSolo);
    }

    /// <summary>
    /// Uses the counts cached by UpdateTripStatus. When both totals are reached and neither
    /// achievement is unlocked, map_complete wins. Once it is unlocked, the check falls through to
    /// the visit achievement.
    /// </summary>
    public string CheckCompleteMap(EventStateWrapper wrapper) {

      Debug.Log("CheckCompleteMap");      
      int total = spotNodeCons.Length;      
      if (foundCount == total && !unlockableManager.ItemUnlocked("achv/map_complete")) 
      {
        return "map_complete"; 
      }       
      if (visitCount == total && !unlockableManager.ItemUnlocked("achv/visit_complete")) 
      {
        return "visit_complete"; 
      }       
      return null;
    }

    /// <summary>
    /// Fires only at SOLO level, once the trip clock reaches lastDate.
    /// </summary>
    public string CheckLastDay(EventStateWrapper wrapper) {

      Debug.Log("CheckLastDay");      
      DateTime current = TripSingleton.Instance.getCurrentDatetime();
      if (wrapper.state.playerLevel == Level.SOLO && current >= lastDate) 
      {
        return "lastday"; 
      }    
      return null;
    }


    /// <summary>
    /// Night is any hour after endTime or before 8. With the default endTime of 20, hour 20 is
    /// still day and 21 is night. Prologue levels raise endTime to 23, which no hour exceeds, so
    /// only hours 0 to 7 count. Firing also moves the clock to the next morning.
    /// </summary>
    public string CheckNight(EventStateWrapper wrapper) {

      Debug.Log("CheckNight");

      DateTime current = TripSingleton.Instance.getCurrentDatetime();
      if (wrapper.state.playerLevel == Level.THULE || wrapper.state.playerLevel == Level.MEMORIAL) 
      {
        return null; 
      }
      Level level = wrapper.state.playerLevel;
      int endTime = 20;
      int startTime = 8;
      if (level == Level.PROLOGUE01 || level == Level.PROLOGUE02 || level == Level.PROLOGUE03 || level == Level.PROLOGUE04 ) 
      {
        endTime = 23;
      }
      if (endTime < current.Hour || current.Hour < startTime) 
      {

        Debug.Log($"is night time {current.Hour}");
        //reset to the next day's morning
        TripSingleton.Instance.SetNextDayMorning();
        return "night"; 
      }      
      
      return null;
    }

    /// <summary>
    /// Fires only after player control has fired, at SOLO level, on one of four roads, each mapped
    /// to its own script.
    /// </summary>
    public string CheckSolo(EventStateWrapper wrapper) {

      Debug.Log("CheckSolo");
      //skip event after first time arrival
      if (!wrapper.isPlayerControllFired) {
        Debug.Log("Just Inited. not fire event");
        return null;
      }

      Level level = wrapper.state.playerLevel;
      if (level != Level.SOLO) 
      {
        return null;
      }
      string road = wrapper.state.roadNodeId;
      Debug.Log($"CheckSolo : {level} , {road}");
      if(road == "f35_s") {
      return "highland_f35";
      }
      if(road == "f26_s") {
      return "highland_f26";
      }
      if(road == "f249") {
      return "highland_f249";
      }
      if(road == "f208_s") {
      return "highland_f208";
      }
      
      return null;
    }

    /// <summary>
    /// PROLOGUE02 never fires. Level-specific roads are checked first, then PROLOGUE03 or 04 on
    /// s_1_kirku gives the open-road script. For example, PROLOGUE04 at s_1_kirku returns
    /// "prologue_yule_opproad".
    /// </summary>
    public string CheckPrologue(EventStateWrapper wrapper) {

      Debug.Log("CheckPrologue");
      //skip event after first time arrival
      if (!wrapper.isPlayerControllFired) {
        Debug.Log("Just Inited. not fire event");
        return null;
      }
      Level level = wrapper.state.playerLevel;
      if (level != Level.PROLOGUE01 
          && level != Level.PROLOGUE02 
          && level != Level.PROLOGUE03 
          && level != Level.PROLOGUE04) 
      {
        return null;
      }
      
      string road = wrapper.state.roadNodeId;
      Debug.Log($"CheckPrologue : {level} , {road}");
      if(level == Level.PROLOGUE01 && road == "sw_49") {
        return "2_02_1_hime";
      }
      if(level == Level.PROLOGUE02) {
        return null;
      }
      if(level == Level.PROLOGUE03 && road == "s_1_skogafoss") {
        return "3_01_2_yuletalk";
      }
      if(level == Level.PROLOGUE04 && road == "sw_30") {
        return "3_01_3_yuleelf";
      }
      //open road
      if (level == Level.PROLOGUE03 || level == Level.PROLOGUE04) 
      {
        if(road == "s_1_kirku") {
        return "prologue_yule_opproad";
        }
      }
      return null;
    }
  }
}
