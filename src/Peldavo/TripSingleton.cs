/*
 * Holds one persistent trip-mode state: a game state wrapper (level, car position, road id, a
 * Unix-second clock, trip flag) plus a map from spot id to discovery state. On each enable it
 * waits for the Naninovel engine, registers serialize and deserialize tasks with the state
 * manager, fetches the custom variable manager and fills the spot map from global save data.
 * Moving the car or visiting a spot advances the clock by distance divided by a fixed speed. Spot
 * states go back to global save data when a game is saved in trip mode and when the component is
 * disabled. Level lookups need InitAsync to have assigned varManager first.
 */
using System.Collections;

using System;
using System.Collections.Generic;
using UnityEngine;
using Naninovel;
using Naninovel.Commands;
using UnityEngine.SceneManagement;
namespace Peldavo
{
    public class TripSingleton : MonoBehaviour
    {
        // Static variable for the singleton instance
        private static TripSingleton _instance;
        private static object _lock = new object();
        /// <summary>
        /// Replaced as a whole through the Wrapper setter when a save is loaded, so callers should
        /// read it through Wrapper each time and not keep an old reference.
        /// </summary>
        private GameStateWrapper state = new GameStateWrapper();
        public IStateManager naniStateManager= null;
        public ICustomVariableManager varManager= null;        
        private Dictionary<Level, string> levelStartDate = new Dictionary<Level, string>();
        /// <summary>
        /// Starts at 120 and changes only through setTotalSpots; nothing here derives it from
        /// spotStateMap.
        /// </summary>
        private int total_spots = 120;
        public bool isGameInteractable {get; set;} = true;
        /// <summary>
        /// Keyed by node id; filled from global state and SetSpotState, written back by
        /// SaveGlobalState, and read by GetSpotState and getTotalSpotsInState.
        /// </summary>
        private Dictionary<string, NodeState> spotStateMap = new Dictionary<string, NodeState>();

        // Public property to access the instance with null check
      
        public static TripSingleton Instance
        {
            get
            {
                // OnApplicationQuit sets timeScale to 0, so during shutdown the getter returns
                // null and creates no new object; while timeScale is 0 for any other reason with
                // no instance yet, it also returns null.
                if (_instance == null && Time.timeScale != 0)
                {
                    lock (_lock)
                    {
                        _instance = FindObjectOfType<TripSingleton>();
                        if (!_instance)
                        {
                            // The new component's Awake runs inside AddComponent, so it assigns
                            // _instance and marks the object DontDestroyOnLoad.
                            _instance = new GameObject("TripSingleton").AddComponent(typeof(TripSingleton)) as TripSingleton;
                        }                          
                    }
                }
                return _instance;
            }
        }
        void OnApplicationQuit()
        {
            Time.timeScale = 0f;
        }

        void Awake()
        {
            // If an instance already exists and it's not this one, destroy this component
            if (_instance != null && _instance != this)
            {
                // Removes only the duplicate component; its GameObject stays in the scene.
                Destroy(this);
                return;
            }

            // Otherwise, set this instance as the singleton
            _instance = this;

            // Prevent this GameObject from being destroyed when loading a new scene
            DontDestroyOnLoad(gameObject);
        }

        public GameStateWrapper Wrapper
        {
            get => state;
            set {
                // The setter only logs before and after; it does not merge the old state into the
                // new one.
                if (Logger.isDebugEnabled == true)
                {
                    Debug.Log("State changed before : " + state);
                }
                this.state = value;
                if(Logger.isDebugEnabled == true)
                {
                    Debug.Log("State changed after : " + value);
                }
                
            }
        }
        public Level GetLevel()
        {
            if(state != null)
            {
                if(state.playerLevel == Level.NONE)
                {
                    // Reads the level from the Naninovel custom variable "level" only while the
                    // stored level is NONE; Enum.Parse ignores case but throws on a name that is
                    // not a Level member.
                    string levelStringValue = varManager.GetVariableValue("level");
                    if(levelStringValue != null)
                    {                        
                        Level lv = (Level)Enum.Parse(typeof(Level), levelStringValue, true);
                        // Writes the parsed level back to both the state and the variable, so
                        // later calls skip the lookup.
                        SetLevel(lv);
                    }
                }
                return state.playerLevel;
            }
            else
            {
                Debug.LogError("state manager not found for get level");
                return Level.NONE;
            }
         
        }

        public void SetLevel(Level lv) {
            Debug.Log("Set Player level to " + lv);
            state.playerLevel = lv;
            varManager.SetVariableValue("level", lv.ToString());
        }

        public void SetRoadId(string roadId) {
            // The car position is reset to zero, so the next ChangeStateFromCarPosition measures
            // its distance from the origin.
            state.carPosition = Vector3.zero;
            state.roadNodeId = roadId;
        }

        public void ChangeStateFromVisitSpot(Vector3 pos, string spotId)
        {
            var prevPosition = state.carPosition;
            var prevRoadId = state.roadNodeId;

            Debug.Log("Visit : " + spotId);
            // Vector2.Distance uses only x and y, so any z difference does not add time.
            var dist = Vector2.Distance(prevPosition, pos);
            Debug.Log("visit distance : " + dist + " :: from " + prevPosition + " to " + pos);

            float speed = 2.5f; 
            float durationTime = dist / speed;
            // Time in hours is 1.5 plus distance over speed, then converted to seconds; for a
            // distance of 5, durationTime is 2 and the clock moves (1.5 + 2) * 3600 = 12600
            // seconds.
            float offsetAdd = (1.5f + durationTime) * 60 * 60; //1 hours for talk
            // Unlike car movement, a visit changes neither carPosition nor roadNodeId.
            state.dateTimeUnixTimestampSecond += (long)offsetAdd;
            
        }

        public void ChangeStateFromCarPosition(Vector3 pos, string roadId){
            var prevPosition = state.carPosition;
            var prevRoadId = state.roadNodeId;

            // A zero vector counts as no position, so it never moves the car or advances time.
            if (pos == Vector3.zero)
            {
                Debug.Log("Ignore change position to vector zero ");
                return;
            }

            var dist = Vector2.Distance(prevPosition, pos);            

            Debug.Log("Move distance : " + dist + " :: from " + prevPosition + " to " + pos);

            float speed = 2.5f; 
            // Seconds are distance / 2.5 * 3600; a distance of 5 gives 7200 seconds, that is two
            // hours.
            float durationTime = dist / speed * 60 * 60;

            state.dateTimeUnixTimestampSecond += (long)durationTime;
            state.carPosition = pos;
            state.roadNodeId = roadId;
        }

        public void SetNextDayMorning()
        {
            DateTime currentDateTime = getCurrentDatetime();          
            DateTime newDatetime = currentDateTime.AddDays(1);

            //set time 9:00
            newDatetime = new DateTime(newDatetime.Year, newDatetime.Month, newDatetime.Day, 9, 0, 0);           
            // The new DateTime keeps only the date of the next day and sets the time to 9:00:00.
            this.state.dateTimeUnixTimestampSecond = convertToTimestamp(newDatetime);//convert to unix

            if (Logger.isDebugEnabled)
            {
                Debug.Log("Change datetime " + currentDateTime + " to " + newDatetime);
                Debug.Log("Current state " + state);
            }
        }

        public void SetDateTime(string dateTimeString)
        {
            // RoundtripKind keeps a trailing Z as UTC kind, which the start strings in
            // InitLocalVars use; a malformed string makes DateTime.Parse throw.
            DateTime newDt = DateTime.Parse(dateTimeString, null, System.Globalization.DateTimeStyles.RoundtripKind);
            this.state.dateTimeUnixTimestampSecond = convertToTimestamp(newDt);//convert to unix  
        }

        public void setLevelStartDateTime(Level lv)
        {
            // Only levels registered in InitLocalVars have a start time; any other level logs and
            // leaves the clock unchanged.
            if (levelStartDate.ContainsKey(lv))
            {
                string startDateDefine = levelStartDate[lv];
                SetDateTime(startDateDefine);
            }
            else
            {
                Debug.Log("Level start date not exists for " + lv);
            }
        }   


        public DateTime getCurrentDatetime()
        {          
            return convertToDatetime(state.dateTimeUnixTimestampSecond);
        }

        public static DateTime convertToDatetime(long unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dtDateTime = new DateTime(1970,1,1,0,0,0,0);
            dtDateTime = dtDateTime.AddSeconds( unixTimeStamp );
            return dtDateTime.ToUniversalTime();
        }

        public static long convertToTimestamp(DateTime dt)
        {
            TimeSpan t = dt - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToUniversalTime();
            return (long)t.TotalSeconds;
        }

        public void InitLocalVars()
        {
            // Cleared first because InitAsync runs on every enable, and Add throws on a key that
            // is already present.
            levelStartDate.Clear();
            levelStartDate.Add(Level.PROLOGUE01, "2025-12-08T14:00:00Z");
            levelStartDate.Add(Level.PROLOGUE02, "2025-12-08T15:00:00Z");
            levelStartDate.Add(Level.PROLOGUE03, "2025-12-09T15:00:00Z");
            levelStartDate.Add(Level.PROLOGUE04, "2025-12-09T17:00:00Z");
            levelStartDate.Add(Level.SOLO, "2025-12-10T13:00:00Z");
            levelStartDate.Add(Level.THULE, "2025-12-15T15:00:00Z");
            levelStartDate.Add(Level.MEMORIAL, "2025-12-08T10:00:00Z");
        }

        /// <summary>
        /// Runs automatically once the first scene has loaded; reading Instance finds or creates
        /// the singleton, so it exists from startup.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void InitStartup()
        {
            Debug.Log("Init singleton");
            var instance = TripSingleton.Instance;
            instance.Warmup();
        }
        /// <summary>
        /// Only logs; the call in InitStartup exists to touch the instance.
        /// </summary>
        public void Warmup()
        {
            Debug.Log("Warmup singleton");
        }

        void OnEnable()
        {
            Debug.Log("Singleton enable");
            // Started on every enable, so disabling and enabling the object registers the save
            // tasks again.
            StartCoroutine(InitAsync());
        }
        private void OnDisable() {
            // Mirrors the registration in InitAsync; the null-conditional calls cover a disable
            // that happens before the engine finished initializing.
            naniStateManager?.RemoveOnGameSerializeTask(SerializeState);
            naniStateManager?.RemoveOnGameDeserializeTask(DeserializeState);

            // Forced, so spot states are written even when the game is not in trip mode.
            SaveGlobalState(true);
        }
        public IEnumerator InitAsync()
        {
            InitLocalVars();

            // Polls every half second until the Naninovel engine reports it is ready, because
            // services cannot be fetched before that.
            while (!Engine.Initialized)
            {
                yield return new WaitForSeconds (0.5f);
            }

            naniStateManager = Engine.GetService<IStateManager>();
            naniStateManager.AddOnGameSerializeTask(SerializeState);
            naniStateManager.AddOnGameDeserializeTask(DeserializeState);            
            
            varManager = Naninovel.Engine.GetService<ICustomVariableManager>();

            LoadGlobalState();

            // Set only after global spot states are loaded, so a true value means spotStateMap
            // reflects saved data.
            this.Initialized = true;
        }

        public bool Initialized
        {
            get;set;
        }

        void SerializeState(GameStateMap stateMap)
        {           
            // Outside trip mode nothing goes into the save slot, so loading that save finds no
            // wrapper and DeserializeState returns to the main scene.
            if(state.isInTripMode == false)
            {
                //only save trip mode state
                return;
            }
            stateMap.SetState(state);
            Debug.Log("Save state local : " + state);

            // Not forced; at this point trip mode is true, so the global save runs if the spot map
            // is not empty.
            SaveGlobalState(false);
        }

        UniTask DeserializeState(GameStateMap stateMap)
        {           
            // Null when the save was made outside trip mode, since SerializeState stored nothing
            // then.
            var wrapper = stateMap.GetState<GameStateWrapper>();

            if (wrapper != null)
            {
                Debug.Log("Load Trip State : " + wrapper);
                Wrapper = wrapper; 
                if (Wrapper.isInTripMode)
                {
                    // Switching to trip mode is started and not awaited, so the load task
                    // completes at once.
                    new SwitchToTripMode().ExecuteAsync().Forget();
                }
                else
                {
                    return HideTripModeWhenLoaded();
                }
            }
            else
            {
                Debug.Log("Load data not found");
                return HideTripModeWhenLoaded();
            }
            return UniTask.CompletedTask;
        }

        public async UniTask HideTripModeWhenLoaded(AsyncToken asyncToken = default)
        {
            // Acts only when TripScene is loaded: it re-enables the Naninovel camera and input,
            // then loads MainScene in Single mode, which unloads TripScene.
            Scene scene = SceneManager.GetSceneByName("TripScene");
            if (scene.isLoaded)
            {
                Debug.Log("unload trip scene");
                Engine.GetService<ICameraManager>().Camera.enabled = true;
                Engine.GetService<IInputManager>().ProcessInput = true;
                await SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Single);
                
                Debug.Log("load mainscene");
            }
        }

        public int getTotalSpots()
        {
            return total_spots;
        }

        public void setTotalSpots(int t)
        {
            total_spots = t;
        }

        public int getTotalSpotsInState(NodeState st)
        {
            int rst = 0;
            // Counts spots whose state is at or above st in the enum's numeric order, so a higher
            // state also counts toward every lower threshold.
            foreach(var key in spotStateMap.Keys)
            {
                if(spotStateMap[key] >= st)
                {
                    rst++;
                }
            }
            return rst;
        }

        public void LoadGlobalState()
        {
            if (naniStateManager == null)
            {
                Debug.LogError("Load global state fail. naniStateManager is null");
                return;
            }
            // Global state is shared across save slots, so spot discovery carries over between
            // games.
            var wrapper = naniStateManager.GlobalState.GetState<GameGlobalStateWrapper>();

            if (wrapper != null)
            {
                var list = wrapper.savedList;

                if (wrapper.savedList != null && wrapper.savedList.Length > 0)
                {
                    foreach (var item in list)
                    {
                        // Entries are assigned by indexer: a repeated node id keeps its last
                        // value, and ids already in the map but missing from the list are kept.
                        spotStateMap[item.nodeid] = (NodeState)item.state;
                    }
                    Debug.Log("Load global state for trip mode");
                }
                else
                {
                    Debug.LogError("Load global state load fail. wrapper data is null");
                }
            }
            else
            {
                Debug.Log("global state not found in LoadGlobalState()");
            }
        }

        public async void SaveGlobalState(bool saveForce)
        {
            if (naniStateManager == null)
            {
                Debug.LogError("Singleton naniStateManager is null");
                return;
            }

            // An empty map is never saved, so it cannot overwrite an existing global list with an
            // empty one.
            if (spotStateMap == null ||  spotStateMap.Count == 0)
            {
                Debug.Log("global node state not exists. do not save");
                return;
            }

            // saveForce lets OnDisable save outside trip mode; other callers save only during trip
            // mode.
            if (state.isInTripMode == false && saveForce == false)
            {
                Debug.Log("not in tripmode. skip save");
                return;
            }
            var wrapper = new GameGlobalStateWrapper();
            // The array has exactly one slot per map entry, filled in dictionary enumeration
            // order.
            wrapper.savedList = new SpotState[spotStateMap.Count];

            int i = 0;
            foreach (var item in spotStateMap.Keys)
            {
                wrapper.savedList[i] = new SpotState { nodeid = item, state = (int)spotStateMap[item] };
                i++;
            }
            naniStateManager.GlobalState.SetState(wrapper);
            // The method is async void, so callers such as OnDisable return before the global save
            // finishes.
            await naniStateManager.SaveGlobalAsync();
            Debug.Log("Save global state : " + String.Join(",", spotStateMap.Keys));
        }

        public void SetSpotState(string nodeid, NodeState st)
        {
            spotStateMap[nodeid] = st;
        }

        public NodeState GetSpotState(string nodeid)
        {
            if(spotStateMap == null)
            {
                LoadGlobalState();
            }
            if (spotStateMap == null)
            {
                Debug.LogError("global state [spotStateMap] is unavailable");
            }
            // A node id that was never recorded reads as NOT_FOUND.
            if (spotStateMap.ContainsKey(nodeid))
            {
                return spotStateMap[nodeid];
            }
            else
            {
                return NodeState.NOT_FOUND;
            }
        }

        public bool isSkipTripMode()
        {
            return this.gameSettingSlot.skipTripMode;
        }

        public void SetSkipTripMode(bool b)
        {
            // The setting is read, changed and written back through the property setter, so
            // SettingsState stores the changed value.
            var setting = this.gameSettingSlot;
            setting.skipTripMode = b;
            this.gameSettingSlot = setting;
        }


        /// <summary>
        /// Fetches the state manager lazily because this may run before InitAsync; when nothing is
        /// saved it returns a new default, which persists only if passed to the setter.
        /// </summary>
        GameSettingWrapper gameSettingSlot
        {
            get
            {
                if(naniStateManager == null)
                {
                    naniStateManager = Engine.GetService<IStateManager>();
                }
                var settingState = naniStateManager.SettingsState.GetState<GameSettingWrapper>();
                if (settingState != null)
                {
                    return settingState;
                }
                else
                {
                    Debug.Log("game setting not saved in setting state. load default object");
                    return new GameSettingWrapper();
                }
            }
            set
            {
                if (naniStateManager == null)
                {
                    naniStateManager = Engine.GetService<IStateManager>();
                }
                Debug.Log("Save data...");
                naniStateManager.SettingsState.SetState(value);
            }            
        }

        private HashSet<string> scripts;
        public async UniTask<bool> isScriptAvailable(string targetScriptName)
        {
            // The script list is fetched once and cached, so scripts that become available later
            // are not seen.
            if(scripts == null)
            {
                var scriptNames = await Engine.GetService<IScriptManager>().LocateScriptsAsync();
                scripts = new HashSet<string>(scriptNames);
            }

            // Uses the default string comparer, so a name must match exactly, including case.
            return scripts.Contains(targetScriptName);
        }
    }
}
