/*
 * Tracks which tutorials and stage tutorials the player has finished, stores their codes as int
 * arrays in GamePrefs and uploads them to the server. Cleared codes are copied into memory at
 * construction and on Reload, and the Get methods filter master data against that copy. Some
 * clears are held back first: stage tutorials that disable operation or have children wait for the
 * next ordinary stage clear, and grouped tutorials wait until their whole group is done. Every
 * save also sets an "updated" flag, which the Send methods check and reset once an upload
 * succeeds.
 */
namespace Game.Model
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using static Common.Definitions;
    using VO;

    public class TutorialProxy : BaseProxy
    {
        private MasterProxy m_masterProxy;
        /// <summary>
        /// In-memory copy of the persisted stage tutorial codes; both the filters and the next save
        /// read from it.
        /// </summary>
        private List<int> m_clearedStageTutorialCodes = new List<int>();
        private List<int> m_clearedTutorialCodes = new List<int>();
        /// <summary>
        /// Stage tutorials that are cleared but not yet saved; they are committed together with the
        /// next ordinary stage clear.
        /// </summary>
        private List<StageTutorialMasterVO> m_provisionalClearedTutorials = new List<StageTutorialMasterVO>();
        /// <summary>
        /// Grouped tutorials cleared so far, keyed by group type; each group is saved only once it
        /// is complete.
        /// </summary>
        private Dictionary<int, List<TutorialMasterVO>> m_stackClearedTutorials = new Dictionary<int, List<TutorialMasterVO>>();

/*------------------------------------< constructor ------------------------------------*/
        public
        TutorialProxy()
        {
            SetProxies();
            ReloadClearedCodes();
        }

/*------------------------------------< method ------------------------------------*/
        public void
        ReloadClearedCodes()
        {
            m_clearedStageTutorialCodes = new List<int>(GamePrefs.GetIntArray("STAGE_CLEARED_TUTORIAL_CODES"));
            m_clearedTutorialCodes = new List<int>(GamePrefs.GetIntArray("CLEARED_TUTORIAL_CODES"));
        }

        public void
        SetProxies()
        {
            m_masterProxy = RootProxy.GetInstance.GetMasterProxy();
        }

        public void
        Reload()
        {
            // Provisional clears that were never committed are dropped here and count as uncleared
            // again.
            m_provisionalClearedTutorials.Clear();
            ReloadClearedCodes();
        }

        public List<StageTutorialMasterVO>
        GetStageTutorials(int shopCode, int shopLevel)
        {
            List<StageTutorialMasterVO> list = m_masterProxy.GetStageTutorialMasters(shopCode);
            List<StageTutorialMasterVO> filteredList = new List<StageTutorialMasterVO>();

            // Keeps stage tutorials that are not cleared, are flagged as beginning, and whose
            // level is no higher than shopLevel; for example, level 3 is skipped when shopLevel is
            // 2.
            foreach(var vo in list) {
                bool isCleared = false;
                foreach(var code in m_clearedStageTutorialCodes) {
                    if(code == vo.GetCode()) {
                        isCleared = true;
                        break;
                    }
                }

                if(isCleared) {
                    continue;
                }

                if(!vo.IsBeginning()) {
                    continue;
                }

                if(shopLevel < vo.GetLevel()) {
                    continue;
                }

                filteredList.Add(vo);
            }

            return filteredList;
        }

        public void
        ClearedStageTutorial(StageTutorialMasterVO tutorial)
        {
            // Such tutorials are not saved yet. If Reload runs or the app ends before the next
            // ordinary stage clear, they stay uncleared.
            if(tutorial.IsOperationDisable() || tutorial.HaveChildTutorial()) {
                m_provisionalClearedTutorials.Add(tutorial);
                return;
            }

            foreach(var vo in m_provisionalClearedTutorials) {
                m_clearedStageTutorialCodes.Add(vo.GetCode());
            }
            m_provisionalClearedTutorials.Clear();

            m_clearedStageTutorialCodes.Add(tutorial.GetCode());
            UpdateClearedStageTutorial(m_clearedStageTutorialCodes.ToArray());
        }

        public bool
        IsCleardStageTutorial(int tutorialCode)
        {
            // Only committed codes count here; provisional clears return false.
            foreach(var code in m_clearedStageTutorialCodes) {
                if(code == tutorialCode) {
                    return true;
                }
            }
            return false;
        }

        public List<TutorialMasterVO>
        GetTutorials()
        {
            List<TutorialMasterVO> list = m_masterProxy.GetTutorialMasters();
            List<TutorialMasterVO> filteredList = new List<TutorialMasterVO>();

            foreach(var vo in list) {
                if(IsClearedTutorial(vo.GetCode())) {
                    continue;
                }

                if(vo.IsBeginning()) {
                    filteredList.Add(vo);
                }
            }

            return filteredList;
        }

        private bool
        IsClearedTutorial(int tutorialCode)
        {
            foreach(var code in m_clearedTutorialCodes) {
                if(code == tutorialCode) {
                    return true;
                }
            }
            return false;
        }

        public void
        ClearedTutorial(TutorialMasterVO tutorial)
        {
            if(tutorial == null) {
                return;
            }
            // A group type above zero means the tutorial is saved with its group; zero or below is
            // saved on its own straight away.
            int type = tutorial.GetGroupType();
            if(type > 0) {
                List<TutorialMasterVO> groupTutorials;
                if(!m_stackClearedTutorials.TryGetValue(type, out groupTutorials)) {
                    groupTutorials = new List<TutorialMasterVO>();
                    m_stackClearedTutorials[type] = groupTutorials;
                }
                // Entries are deduplicated by code, so clearing the same tutorial twice does not
                // count twice toward the group.
                if(groupTutorials.Find(s => (s.GetCode() == tutorial.GetCode())) == null) {
                    groupTutorials.Add(tutorial);
                }

                // The target comes from GetTutorials, so it counts only uncleared beginning
                // tutorials of the group. For a group of 3, the stack grows to 1, 2, then 3, and
                // at 3 >= 3 all three codes are saved together.
                int groupNum = GetGroupTutorialsNum(type);

                if(groupTutorials.Count >= groupNum) {
                    foreach(var vo in groupTutorials) {
                        m_clearedTutorialCodes.Add(vo.GetCode());
                    }
                    UpdateClearedTutorial(m_clearedTutorialCodes.ToArray());
                    // Drops the finished group's stack, so a later clear of that group type starts
                    // again from empty.
                    m_stackClearedTutorials.Remove(type);
                }
            }
            else {
                m_clearedTutorialCodes.Add(tutorial.GetCode());
                UpdateClearedTutorial(m_clearedTutorialCodes.ToArray());
            }
        }

        private int GetGroupTutorialsNum(int groupType)
        {
            int num = 0;
            List<TutorialMasterVO> list = GetTutorials();
            foreach(var vo in list) {
                if(vo.GetGroupType() == groupType) {
                    ++num;
                }
            }
            return num;
        }

        public void
        DeleteAllTutorialClearData()
        {
            // Saving the empty arrays also sets both "updated" flags, so the next Send calls
            // upload the empty state.
            UpdateClearedStageTutorial(new int[0]);
            UpdateClearedTutorial(new int[0]);

            m_clearedStageTutorialCodes.Clear();
            m_clearedTutorialCodes.Clear();
        }

        private void
        UpdateClearedStageTutorial(int[] codes)
        {
            GamePrefs.SetIntArray("STAGE_CLEARED_TUTORIAL_CODES", codes);
            // Tells SendClearedStageTutorials that the stored codes have changed since the last
            // successful upload.
            GamePrefs.SetBool("UPDATED_CLEARED_STAGE_TUTORIAL", true);
        }

        private void 
        UpdateClearedTutorial(int[] codes)
        {
            GamePrefs.SetIntArray("CLEARED_TUTORIAL_CODES", codes);
            GamePrefs.SetBool("UPDATED_CLEARED_TUTORIAL", true);
        }

        public void
        SendClearedStageTutorials()
        {
            if(!Core.UnityUtils.IsOnline()) {
                return;
            }
            // The default is true, so when no flag has been stored yet the upload still happens.
            if(!GamePrefs.GetBool("UPDATED_CLEARED_STAGE_TUTORIAL", true)) {
                return;
            }

            // Builds a comma-separated list: [3, 7, 12] becomes "3,7,12", and an empty array gives
            // an empty string.
            string codes = string.Empty;
            foreach(int code in GamePrefs.GetIntArray("STAGE_CLEARED_TUTORIAL_CODES", new int[0])) {
                if(codes.Length > 0) {
                    codes += ",";
                }
                codes += code;
            }

            Hashtable query = new Hashtable();
            query.Add("cleared_codes", codes);

            Load("/api/tutorials/save_stage_tutorial", query,
                (byte[] bytes) => {
                    // The flag is cleared only inside this callback. If the callback never runs,
                    // the flag stays set and a later call sends the codes again.
                    GamePrefs.SetBool("UPDATED_CLEARED_STAGE_TUTORIAL", false);
                }
            );
        }

        public void
        SendClearedTutorials()
        {
            // Same flow as SendClearedStageTutorials, using the general tutorial keys and
            // endpoint.
            if(!Core.UnityUtils.IsOnline()) {
                return;
            }
            if(!GamePrefs.GetBool("UPDATED_CLEARED_TUTORIAL", true)) {
                return;
            }

            string codes = string.Empty;
            foreach(int code in GamePrefs.GetIntArray("CLEARED_TUTORIAL_CODES", new int[0])) {
                if(codes.Length > 0) {
                    codes += ",";
                }
                codes += code;
            }

            Hashtable query = new Hashtable();
            query.Add("cleared_codes", codes);

            Load("/api/tutorials/save_tutorial", query,
                (byte[] bytes) => {
                    GamePrefs.SetBool("UPDATED_CLEARED_TUTORIAL", false);
                }
            );
        }

    }
}
