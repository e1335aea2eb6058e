/*
 * Shows one in-stage tutorial step. The caller builds the prefab, calls SetTutorial with a stage
 * record and SetNextTutorial with a callback that advances the tutorial, then calls Open, which
 * pauses or resumes the cooking clock as the record asks. The step ends through m_nextTutorial: a
 * completed screen tap triggers it when the record forbids touching, and SatisfyConditions
 * triggers it when touching is allowed. Both navigators go on the StageTutorial sorting layer, and
 * Dispose resumes the clock and destroys the window and both navigators.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.VO;
using UnityEngine;

namespace Game.View.TutorialParts
{
    public class StageTutorialWindow : MyMonoBehaviour
    {

        [SerializeField]
        private LocalizeText m_message;

        [SerializeField]
        private GameObject m_window;

        [SerializeField]
        private Transform m_windowParent;

        private StageTutorialMasterVO m_tutorial;

        /// <summary>
        /// Callback that advances the tutorial, fired by OnScreenTouched or SatisfyConditions
        /// depending on CanTouch.
        /// </summary>
        private Callback m_nextTutorial;

        private GameObject m_fingerNabigator;

        private GameObject m_circleNabigator;

        /// <summary>
        /// 画面がタッチし始めたかどうか.
        /// </summary>
        private bool m_isTaped;

        /// <summary>
        /// Set false when the scale-in starts and true 0.5 seconds later; OnScreenTouched ignores
        /// releases until then.
        /// </summary>
        private bool m_enabledTap;

        /// <summary>
        /// チュートリアルウィンドウをビルドする.
        /// </summary>
        /// <returns>Build後のオブジェクト</returns>
        public static GameObject Build()
        {
            string path = "Prefab/Tutorial/StageTutorialWindow";
            return AssetBundlesStorehouse.GetInstance.GetGameObject(path);
        }

        private void Start()
        {
            // Runs sizing again on the first frame, which restarts the scale-in for whatever text
            // is set by then.
            RecalcWindowSize();
        }

        public void SetNextTutorial(Callback nextTutorial)
        {
            m_nextTutorial = nextTutorial;
        }

        /// <summary>
        /// チュートリアルで表示する文字列.
        /// </summary>
        /// <param name="tutorial">表示するチュートリアル</param>
        public void SetTutorial(StageTutorialMasterVO tutorial)
        {

            m_tutorial = tutorial;

            if (m_tutorial == null)
            {
                return;
            }

            // The text has to be in place before sizing, because RecalcWindowSize measures its
            // line count and preferred width.
            SetTexts();

            RecalcWindowSize();

            RecalcWindowPosition();

            CreateNabigator();

        }

        private void SetTexts()
        {
            Utils.SetText(m_message, m_tutorial.GetMessage());
        }

        private void ChangeSortingLayer(bool isStageTutorial)
        {
            UnityUtils.ChangeSortingLayers(gameObject,
                isStageTutorial ? "StageTutorial" : "ResultTutorial");
        }

        private void RecalcWindowSize()
        {
            if (m_message == null || m_window == null)
            {
                return;
            }
            RectTransform rect = m_window.GetComponent<RectTransform>();
            RectTransform message = m_message.gameObject.GetComponent<RectTransform>();

            if (string.IsNullOrEmpty(m_message.text))
            {
                rect.sizeDelta = Vector2.zero;
                rect.localScale = Vector3.zero;
                message.localScale = Vector3.zero;
                return;
            }

            // Same sizing rule as the general window: three lines at font size 24 give 3*24 + 50 +
            // 3*10 = 152.
            int row = Utils.CountChar(m_message.text, '\n') + 1;
            float height = row * m_message.fontSize + 50 + row * 10;
            rect.sizeDelta = new Vector2(m_message.preferredWidth + 100, height);
            rect.localScale = Vector3.zero;
            message.localScale = Vector3.zero;
            float time = 0.5f;
            iTween.ScaleTo(m_window, iTween.Hash(
                "x", 1, 
                "y", 1, 
                "z", 1, 
                "time", time
                ));
            iTween.ScaleTo(m_message.gameObject, iTween.Hash(
                "x", 1,
                "y", 1,
                "z", 1, 
                "time", time
                ));

            m_enabledTap = false;
            DelayAndRun(time, () => { m_enabledTap = true; });

        }

        private void RecalcWindowPosition()
        {
            m_windowParent.position = new Vector3(
                m_tutorial.GetPositionX(), 
                m_tutorial.GetPositionY(), 
                0);
        }

        private void CreateNabigator()
        {
            if (m_tutorial.DisplayNavigator())
            {
                CreateFingerNabigator();
            }
            else
            {
                UnityUtils.SetActive(m_fingerNabigator, false);
            }

            if (m_tutorial.DisplayCircleNavigator())
            {
                CreateCircleNavigator();
            }
            else
            {
                UnityUtils.SetActive(m_circleNabigator, false);
            }
        }

        private void CreateFingerNabigator()
        {
            // Unlike the circle, the finger is destroyed and loaded again on every call, so each
            // step starts with a fresh object.
            if (m_fingerNabigator != null)
            {
                Destroy(m_fingerNabigator);
            }
            m_fingerNabigator = AssetBundlesStorehouse.GetInstance.GetGameObject(
                "Prefab/Common/Tutorial/Tutorial_01");
            if (m_fingerNabigator == null)
            {
                return;
            }

            RectTransform fingerRect = m_fingerNabigator.GetComponent<RectTransform>();
            if (fingerRect != null)
            {
                // Rotation is applied before activation; MoveNabigator sets the position
                // afterwards.
                fingerRect.transform.rotation = Quaternion.Euler(
                    0,
                    0,
                    m_tutorial.GetFingerNavigatorRotation());
            }

            UnityUtils.SetActive(m_fingerNabigator, true);
            UnityUtils.ChangeSortingLayer(m_fingerNabigator, "StageTutorial");
            MoveNabigator();
        }

        private void CreateCircleNavigator()
        {
            if (m_circleNabigator == null)
            {
                m_circleNabigator = AssetBundlesStorehouse.GetInstance.GetGameObject(
                    "Prefab/Tutorial/CircleNavigator");
            }
            if (m_circleNabigator == null)
            {
                return;
            }

            UnityUtils.SetActive(m_circleNabigator, true);
            RectTransform circleRect = m_circleNabigator.GetComponent<RectTransform>();
            if(circleRect == null)
            {
                return;
            }
            // Record coordinates are used directly, with no tag lookup and no resolution offset.
            circleRect.transform.position = new Vector3(
                m_tutorial.GetCircleNabigatorStartPositionX(),
                m_tutorial.GetCircleNabigatorStartPositionY(),
                0);
            circleRect.transform.rotation = Quaternion.Euler(
                0,
                0,
                m_tutorial.GetCircleNavigatorRotation());

            Transform circle = m_circleNabigator.transform.FindChild("Circle");
            if (circle == null)
            {
                return;
            }
            circle.localScale = new Vector3(
                m_tutorial.GetCircleNabigatorScaleX(),
                m_tutorial.GetCircleNabigatorScaleY(),
                1);
            // The layer change comes last, so it is skipped when the Circle child is missing.
            UnityUtils.ChangeSortingLayer(m_circleNabigator, "StageTutorial");
        }

        private void MoveNabigator()
        {
            if (!m_tutorial.DisplayNavigator() || m_fingerNabigator == null)
            {
                return;
            }

            // Start and goal come straight from the record; no tag lookup or offset applies here.
            Vector3 start = new Vector3(
                m_tutorial.GetNabigatorStartPositionX(), 
                m_tutorial.GetNabigatorStartPositionY(), 
                0);
            Vector3 goal = new Vector3(
                m_tutorial.GetNabigatorGoalPositionX(), 
                m_tutorial.GetNabigatorGoalPositionY(), 
                0);
            m_fingerNabigator.transform.position = start;
            float time = m_tutorial.GetNabigatorAnimationTime();
            GameUtils.MoveToWithLinear(
                m_fingerNabigator, time, goal, "MoveNabigator", gameObject);
        }

        public void Open()
        {
            if (m_tutorial == null)
            {
                Destroy(gameObject);
                return;
            }

            // Each record decides whether the game clock stops while its step is shown.
            if (m_tutorial.IsStopGameTime())
            {
                GameUtils.StopCookingTime();
            }
            else
            {
                GameUtils.RunCookingTime();
            }
            // Reset so that a touch which began before Open cannot complete this step.
            m_isTaped = false;
        }

        public void OnScreenTouch()
        {
            m_isTaped = true;
        }

        public void OnScreenTouched()
        {
            // Requires a touch that began after Open and a finished scale-in.
            if (!m_isTaped || !m_enabledTap)
            {
                return;
            }
            // A tap advances only on steps where touching the game is not allowed; on touchable
            // steps the advance comes from SatisfyConditions instead.
            if (!m_tutorial.CanTouch())
            {
                SafePerform(m_nextTutorial);
            }
        }

        public void SatisfyConditions()
        {
            if (m_tutorial.CanTouch())
            {
                SafePerform(m_nextTutorial);
            }
        }

        public void Dispose()
        {
            iTween.Stop(gameObject, "scale");
            // Resumes the cooking clock whatever Open chose, so a step that paused it does not
            // leave it stopped.
            GameUtils.RunCookingTime();
            Destroy(gameObject);
            if(m_fingerNabigator != null)
            {
                Destroy(m_fingerNabigator);
            }
            if (m_circleNabigator != null)
            {
                Destroy(m_circleNabigator);
            }
        }
    }
}
