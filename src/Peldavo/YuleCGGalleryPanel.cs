/*
 * Builds the CG gallery's slots by asking each configured texture loader for every path it can
 * find, mapping each path to a slot through a fixed table of slot groups, and handing the
 * resulting slot list to the grid along with the viewer panel. Awake resolves the engine services
 * that InitializeAsync later needs to create those loaders. InitCGList fills the table once. The
 * first name in each group is the slot id, and InitializeAsync walks the table in order to decide
 * which located groups become slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Naninovel;
using Naninovel.UI;
using UnityEngine;


namespace Peldavo
{
    [RequireComponent(typeof(CanvasGroup))]
    public class YuleCGGalleryPanel : CustomUI, ICGGalleryUI
    {
        public const string CGPrefix = "ev";

        /// <summary>
        /// Each entry yields one localizable texture loader. A slot found under more than one
        /// prefix is created only once, by whichever loader reaches it first.
        /// </summary>
        [Tooltip("The specified resource loaders will be used to retrieve the available CG slots and associated textures.")]
        [SerializeField]
        ResourceLoaderConfiguration[] cgSources = new ResourceLoaderConfiguration[]
        {
            new ResourceLoaderConfiguration(){PathPrefix = "Unlockables/ev"},
            new ResourceLoaderConfiguration(){PathPrefix = "Backgrounds/MainBackground/ev"},
        };
        [Tooltip("Used to view selected CG slots.")]
        [SerializeField]
        CGViewerPanel viewerPanel = default;
        [Tooltip("Used to host and navigate selectable CG preview thumbnails.")]
        [SerializeField]
        YuleCGGalleryGrid grid = default;

        private IResourceProviderManager providerManager;
        private ILocalizationManager localizationManager;
        private IInputManager inputManager;

        /// <summary>
        /// Slot table filled by InitCGList: element 0 of each inner list is the slot id and is also
        /// one of that slot's texture names.
        /// </summary>
        private List<List<string>> cglist;
        /// <summary>
        /// Number of slots actually created, set only after every loader has finished locating.
        /// </summary>
        public virtual int CGCount { get; private set; }

        protected virtual ResourceLoaderConfiguration[] CGSources => cgSources;
        protected virtual CGViewerPanel ViewerPanel => viewerPanel;
        protected virtual YuleCGGalleryGrid Grid => grid;

        // Load slot infos from available CG textures.
        // Since CGs are grouped in slots, we'll load them all in async, group by the parent path
        // and remember the child paths to later route initialization requests to the associated resource loader.
        public async override UniTask InitializeAsync()
        {
            // Builds the slot table only if it is still null, so initializing again does not
            // rebuild it.
            InitCGList();

            var slotData = new List<CGSlotData>();
            // All sources are located concurrently, and each one appends its slots to the shared
            // slotData once its locate call returns.
            await UniTask.WhenAll(CGSources.Select(async loaderConfig => {
                var loader = loaderConfig.CreateLocalizableFor<Texture2D>(providerManager, localizationManager, true);
                var locatedPaths = await loader.LocateAsync(string.Empty);
                // Each located path is keyed by the id of the first group that lists it exactly,
                // so "yule_eld_hichi_far_02" is keyed "yule_eld_hichi_far_01". Paths listed
                // nowhere get the empty key, which matches no slot id and is dropped below.
                var located = locatedPaths.GroupBy(cgPath =>
                {
                    foreach (var slotarr in cglist)
                    {
                        var slotid = slotarr[0];
                        foreach (var childid in slotarr)
                        {
                            if (cgPath == childid)
                            {
                                return slotid;
                            }
                        }
                    }
                    return string.Empty;
                });

                // Ignore slots that aren't defined.
                foreach (var slotarr in cglist)
                {
                    var id = slotarr[0];
                    foreach (var grouped in located)
                    {
                        if (grouped.Key == id)
                        {
                            CreateSlot(grouped, loader);
                            break;
                        }
                    }
                }
            }));

            // Read after WhenAll, so it counts the slots from every source.
            CGCount = slotData.Count;

            Grid.Initialize(viewerPanel, slotData);

            void CreateSlot(IGrouping<string, string> pathsBySlot, IResourceLoader<Texture2D> loader)
            {
                var id = pathsBySlot.Key;
                // Skips an id already added, which happens when two sources both hold textures of
                // the same slot.
                if (slotData.Any(s => s.Id == id))
                    return;

                // Paths are sorted by OrderBy, not kept in table order: in the hichi slot,
                // "yule_eld_hichi_close_01" comes before "yule_eld_hichi_far_01".
                var data = new CGSlotData(id, pathsBySlot.OrderBy(p => p), loader);
                slotData.Add(data);
            }



        }

        /// <summary>
        /// Returns at once if the table already exists. To add a slot, append a list whose first
        /// entry is its id; a texture name only counts when it equals a located path exactly.
        /// </summary>
        public void InitCGList()
        {
            if (cglist != null)
                return;
            cglist = new List<List<string>>();
            cglist.Add(new List<string>{
                "title_cg"
            });
            cglist.Add(new List<string>{
                "yule_eld_hichi_far_01",
                "yule_eld_hichi_far_02",
                "yule_eld_hichi_close_01",
                "yule_eld_hichi_close_02"
            });
            cglist.Add(new List<string>{
                "yule_first_contact_center_emi_b",
                "yule_first_contact_center_emi_a",
                "yule_first_contact_center_emi",
                "yule_first_contact_center",
                "yule_first_contact_center_w",
                "yule_first_contact_center_sad_a",
                "yule_first_contact_center_w_a",
                "yule_first_contact_center_zoom",
                "yule_first_contact_center_zoom_emi",
                "yule_first_contact_center_zoom_komaru_pose2"
            });
            cglist.Add(new List<string>{
                "yule_faceup_white",
                "yule_faceup_white_darker"
            });
            cglist.Add(new List<string>{
                "hime_jidori",
                "hime_jidori2"
            });
            cglist.Add(new List<string>{
                "gryla",
                "gryla_hand",
                "gryla_mouse",
                "gryla_mouse3"
            });
            cglist.Add(new List<string>{
                "title3_n"
            });
            cglist.Add(new List<string>{
                "title_cg_thule_1280"
            });
            cglist.Add(new List<string>{
                "__ev_airplane",
                "__ev_airplane_w"
            });
            cglist.Add(new List<string>{
                "__ev_yule-gethand-night",
                "__ev_yule-gethand-fog",
                "__ev_yule-gethand-black",
                "__ev_yule-gethand"
            });
            cglist.Add(new List<string>{
                "yule_ear",
            });
            cglist.Add(new List<string>{
                "__ev_spoon",
                "__ev_spoon_zoom"
            });
            cglist.Add(new List<string>{
                "yule_grjotagja",
                "yule_grjotagja_eye",
            });
            cglist.Add(new List<string>{
                "yule_ed_bye13",
            });
            cglist.Add(new List<string>{
                "ed_yule_hand",
            });
            cglist.Add(new List<string>{
                "__ev_ed_012",
                "__ev_ed_03",
            });
        }

        protected override void Awake ()
        {
            base.Awake();

            // Checks the grid and viewer panel references, which InitializeAsync hands to the
            // grid.
            ObjectUtils.AssertRequiredObjects(this, Grid, ViewerPanel);

            // InitializeAsync creates its loaders with the provider and localization managers
            // resolved here.
            providerManager = Engine.GetService<IResourceProviderManager>();
            localizationManager = Engine.GetService<ILocalizationManager>();
            inputManager = Engine.GetService<IInputManager>();
        }
    }
}
