using DG.Tweening;
using Naninovel;
using System;
using UnityEngine;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Peldavo
{
    public class SpotNodeController : INodeController
    {
        public NodeState state = NodeState.NOT_FOUND;
        protected Sprite outSightFoundSprite;//outsight image, which node discovered
        protected Sprite outSightVisitedSprite;
        public GameObject previewPanel;

        public Camera tripCamera;
        public TripStateManager stateManager; //called by unity inspector
        private Sprite previewSprite;
        private string ScriptName;
        public Sprite visitedSprite;
        protected Sequence visitSequence;
        protected void Awake()
        {
            base.Awake();
            if (tripCamera == null)
            {
                tripCamera = GameObject.Find("TripCamera").GetComponent<Camera>();
            }

            if (stateManager == null)
            {
                stateManager = UnityEngine.Object.FindObjectOfType<TripStateManager>();
            }

            if(previewPanel == null)
            {
                previewPanel = GameObject.Find("Preview");
            }

            ScriptName = nodeid;  

            if (string.IsNullOrEmpty(hoverSoundId))
            {
                hoverSoundId = "spot_hover";
            }

            if (string.IsNullOrEmpty(clickSoundId))
            {
                clickSoundId = "spot_click";
            }

            state = TripSingleton.Instance.GetSpotState(nodeid);
            outSightFoundSprite = GetSpriteFromResource("TripResource/UI/map_not_visit2");
            outSightVisitedSprite = GetSpriteFromResource("TripResource/UI/map_visited");
            SetDefaultSpriteFromState();
        }
        private void Start()
        {
            string loadpath = String.Format("TripResource/Preview/pre_{0}_{1}", area, nodeid);
            previewSprite = GetSpriteFromResource(loadpath);
            if(previewSprite == null)
            {
                Debug.LogError("Resource not found : " + loadpath);
            }
            if(isInteractive == false)
            {
                if (state == NodeState.VISIT)
                {
                    this.spriteRenderer.sprite = outSightVisitedSprite;
                }
                else if(state == NodeState.FOUND)
                {
                    this.spriteRenderer.sprite = outSightFoundSprite;
                }
                else
                {
                    var color = this.spriteRenderer.material.color;
                    color.a = 0f;
                    this.spriteRenderer.material.color = color;
                }
            }  
        }

        protected void SetFound(NodeState state)
        {
            if (this.state < state)
            {
                this.state = state;
                var id = gameObject.name;
                TripSingleton.Instance.SetSpotState(id, state);
            }
        }
        
        private void SetDefaultSpriteFromState()
        {
            if(state == NodeState.NOT_FOUND)
            {
                SetVisible(false);
            }else if(state == NodeState.FOUND)
            {
                if(outSightFoundSprite != null)
                {
                    this.spriteRenderer.sprite = outSightFoundSprite;
                }
            }else if(state == NodeState.VISIT)
            {
                if(outSightVisitedSprite != null)
                {
                    this.spriteRenderer.sprite = outSightVisitedSprite;
                }
            }
        }
        private void OnMouseDown() 
        {
            base.OnMouseDown();
            if(TripSingleton.Instance.isGameInteractable == false)
            {
                return;
            }
            if(isInteractive == false)
            {
                return;
            }
            if(state == NodeState.NOT_FOUND)
            {
                return;
            }
            Debug.Log("spot");
            StartVisitLocation();
        }
        private void OnMouseEnter() 
        {
            if(TripSingleton.Instance.isGameInteractable == false)
            {
                return;
            }
            if(isInteractActive() == false)
            {
                return;
            }
            base.OnMouseEnter();
            Debug.Log("show preview..");
            movePreview();   
            showPreview();  
        }
        private void OnMouseOver() 
        {
            if(TripSingleton.Instance.isGameInteractable == false)
            {
                return;
            } 
            if(isInteractActive() == false)
            {
                return;
            }  
            movePreview();
        }
        private void OnMouseExit() 
        {   
            base.OnMouseExit();
            if(TripSingleton.Instance.isGameInteractable == false)
            {
                return;
            }    
            if(isInteractActive() == false)
            {
                return;
            }
            hidePreview();
        }

        private bool isInteractActive()
        {
            if (isInteractive == false)
            {
                return false;
            }
            if (state == NodeState.NOT_FOUND)
            {
                return false;
            }
            return true;
        }

        public void StartVisitLocation()
        {
            if(tripCamera == null)
            {
                VisitLocation();
                return;
            }

            GameObject effectArea = GameObject.Find("EffectArea");
            if(effectArea == null)
            {
                return;
            }
            if(this.visitSequence == null)
            {
                hidePreview();
                this.visitSequence = DOTween.Sequence()
                .OnStart(()=>{
                    gameObject.GetComponent<Collider2D>().enabled = false;
                    effectArea.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                    effectArea.GetComponent<SpriteRenderer>().enabled = true;
                })
                .Append(tripCamera.DOOrthoSize(0.5f, 0.5f))
                .Join(tripCamera.transform.DOMove(transform.position, 0.5f))
                .Join(effectArea.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f))
                .Join(effectArea.transform.DOMove(transform.position, 0.5f))
                .OnComplete(()=>{
                    
                    VisitLocation();
                });
            }
            else
            {
                if(this.visitSequence.IsPlaying() == false)
                {
                    this.visitSequence.Restart();
                }
            }
        }
        // Method to switch to newmode
        public async void VisitLocation()
        {
            if(String.IsNullOrEmpty(ScriptName))
            {
                Debug.LogError("Script not exists : "+ ScriptName);
                return;
            }
            bool result = true;
            string playScriptName = "";

            Level playerLevel = TripSingleton.Instance.Wrapper.playerLevel;

            if (playerLevel == Level.THULE)
            {
                playScriptName = "_" + ScriptName;  
            }else if (playerLevel == Level.MEMORIAL)
            {
                playScriptName = ScriptName;
                result = await TripSingleton.Instance.isScriptAvailable(playScriptName);
                if (result == false)
                {
                    playScriptName = "_" + ScriptName;
                    Debug.Log("Script not found : " + ScriptName + " Try " + playScriptName + " In memorial level");
                }
            }
            else
            {
                playScriptName = ScriptName;
            }

            result = await TripSingleton.Instance.isScriptAvailable(playScriptName);
            if (result == false)
            {
                Debug.LogError("Script not found : " + playScriptName + " fallback script = disabled.nani");
                playScriptName = "disabled";
                result = await TripSingleton.Instance.isScriptAvailable(playScriptName);                
            }

            if(result == false)
            {
                Debug.LogError("Script not found : "+ playScriptName);
                return;
            }

            //change state data
            TripSingleton.Instance.isGameInteractable = false; //interactive disable
            
            TripSingleton.Instance.ChangeStateFromVisitSpot(transform.position, gameObject.name);
            SetFound(NodeState.VISIT);                        

            //start new script 
            await Engine.GetService<IScriptManager>().LoadScriptAsync(playScriptName);
            await new SwitchToNovelMode { ScriptName = playScriptName }.ExecuteAsync();
        }
         
        private void movePreview()
        {
            if(previewSprite != null)
            {
                Vector3 pos;
                pos = tripCamera.ScreenToWorldPoint(Input.mousePosition);
                previewPanel.SendMessage("MovePreview", pos, SendMessageOptions.DontRequireReceiver);
            }
        }
        private void showPreview(){
            if(previewSprite != null)
            {
                previewPanel.SendMessage("ShowPreview", previewSprite, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Debug.Log("Preview not found for show ");
            }

        }
        private void hidePreview()
        {
            if(previewSprite != null)
            {
                previewPanel.SendMessage("HidePreview", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Debug.Log("Preview not found for hide ");
            }
        }

        private void SetSprite()
        {
            if (state == NodeState.FOUND && outSightFoundSprite != null)
            {
                this.spriteRenderer.sprite = outSightFoundSprite;
            }
            else if (state == NodeState.VISIT && outSightVisitedSprite != null)
            {
                this.spriteRenderer.sprite = outSightVisitedSprite;
            }
            else
            {
                Debug.Log("sprite icon not found.." + outSightVisitedSprite + " / " + outSightFoundSprite);
            }
        }
        public override void ShowNode()
        {
            SetFound(NodeState.FOUND);  
            if(state == NodeState.VISIT)
            {
                if(visitedSprite != null)
                {
                    this.baseSprite = visitedSprite;
                }
            }
            base.ShowNode();
        }
        public override void HideNode() 
        {
            if(isInSight)
            {
                return; 
            }
            if (inSightSequence != null && this.inSightSequence.IsPlaying())
            {
                this.inSightSequence.Complete();
            }
            isInteractive = false;
            
            //기존 스프라이트 숨김 
            if (this.outSightSequence == null)
            {
                this.outSightSequence = DOTween.Sequence().SetAutoKill(false)
                .OnStart(() =>
                {
                    SetVisible(true);
                
                })
                .Append(this.spriteRenderer.transform.DOShakeRotation(0.3f, 90f, 10, 90f, true, ShakeRandomnessMode.Full))
                .Join(this.spriteRenderer.material.DOFade(0f, 0.3f))
                .AppendCallback(() =>
                {
                    Debug.Log("middle complete " + gameObject.name);
                    
                    SetSprite();
                })
                //다시 페이드 인 처리 
                .Append(this.spriteRenderer.transform.DOShakeRotation(0.3f, 90f, 10, 90f, true, ShakeRandomnessMode.Full))
                .Join(this.spriteRenderer.material.DOFade(1f, 0.3f))
                .OnComplete(() =>
                {
                    
                    Debug.Log("fin complete " + gameObject.name);
                    this.spriteRenderer.transform.localScale = Vector3.one;
                    SetSprite();
                    
                });

            }
            else
            {
                if (this.outSightSequence.IsPlaying() == false)
                {
                    this.outSightSequence.Restart(true);
                }
            }
        }
    }
}
