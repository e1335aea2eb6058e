/*
 * Keeps a persisted "already shown" flag for each tip and hands out shuffled lists of the tips for
 * a scene that have not been shown yet. CreateList filters the master list by scene and by flag.
 * When nothing is left for the scene, it first resets that scene's flags so the tips cycle again.
 * Displayed marks one tip as shown. Flags live in GamePrefs under a key built from the tip code,
 * so they survive between sessions.
 */
namespace Game.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using VO;

    public class TipsProxy
    {
        private List<TipsMasterVO> m_masters;
        /// <summary>
        /// Prefix of each per-tip key; the tip code is appended by string concatenation, so code 5
        /// gives "TipsProxy.Displayed5".
        /// </summary>
        private static readonly string DISPLAYED_FLAGS_KEY = "TipsProxy.Displayed";

        public TipsProxy(List<TipsMasterVO> masters)
        {
            m_masters = masters;
        }

        private string GetKey(TipsMasterVO vo)
        {
            return DISPLAYED_FLAGS_KEY + vo.GetCode();
        }

        private void SetDisplayed(TipsMasterVO vo)
        {
            GamePrefs.SetBool(GetKey(vo), true);
        }

        private void SetWait(TipsMasterVO vo)
        {
            GamePrefs.SetBool(GetKey(vo), false);
        }

        private bool IsDisplayed(TipsMasterVO vo)
        {
            // A tip with no stored flag counts as not shown yet.
            return GamePrefs.GetBool(GetKey(vo), false);
        }

        private bool IsWaitForDisplay(TipsMasterVO vo, TipsMasterVO.DisplayScene scene)
        {
            return vo.IsDisplay(scene) && !IsDisplayed(vo);
        }

        private int GetWaitForDisplayCount(TipsMasterVO.DisplayScene scene)
        {
            int count = m_masters.Where(vo => IsWaitForDisplay(vo, scene)).Count();
            return count;
        }

        public List<TipsMasterVO> CreateList(TipsMasterVO.DisplayScene scene)
        {
            // Runs when every tip for the scene has been shown. If the scene has no tips at all,
            // the reset changes nothing and the returned list is empty.
            if(GetWaitForDisplayCount(scene) == 0) {
                Restore(scene);
            }
            List<TipsMasterVO> masters = m_masters.Where(vo => IsWaitForDisplay(vo, scene)).ToList();
            masters = Core.Utils.Shuffle(masters);
            return masters;
        }

        public void Displayed(TipsMasterVO vo)
        {
            SetDisplayed(vo);
        }

        /// <summary>
        /// Only tips shown in this scene are reset. A tip that belongs to several scenes is reset
        /// for all of them, because there is one flag per tip.
        /// </summary>
        public void Restore(TipsMasterVO.DisplayScene scene)
        {
            foreach(var vo in m_masters) {
                if(!vo.IsDisplay(scene)) {
                    continue;
                }
                SetWait(vo);
            }
        }
    }
}
