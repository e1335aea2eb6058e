/*
 * Drives a general tutorial popup. A caller builds the prefab, passes a tutorial record to
 * SetTutorial and a callback to CommonTutorialSettings. The window then shows the message,
 * positions itself, and shows optional finger and circle navigators plus a dummy button that
 * catches taps. Taps, and the back key routed through InvokeCurrentTutorialBackKey, go to
 * OnButton, which either moves to the record's child step in the same window or fires the
 * callbacks and tears everything down. Static fields shared by all instances track the most
 * recently awakened window, how many windows are alive, and the last non-NONE scene shown.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.TutorialParts
{
    public class CommonTutorialWindow : MyMonoBehaviour
    {

        /// <summary>
        /// 現在のチュートリアルウィンドウ.
        /// </summary>
        private static CommonTutorialWindow s_currentTutorialWindow = null;

        /// <summary>
        /// 再生中の一般チュートリアルの数.
        /// </summary>
        private static int s_currentTutorialWindowNum = 0;

        [SerializeField]
        private LocalizeText m_message;

        [SerializeField]
        private GameObject m_window;

        /// <summary>
        /// ウィンドウ外要マスク.
        /// </summary>
        [SerializeField]
        private GameObject m_mask;

        /// <summary>
        /// ダミーボタン.
        /// </summary>
        [SerializeField]
        private Button m_dummyButton;

        /// <summary>
        /// Moved to the record's X/Y position by RecalcWindowPosition, which dereferences it
        /// without a check, so it must be assigned in the prefab.
        /// </summary>
        [SerializeField]
        private Transform m_windowParent;

        /// <summary>
        /// 一般チュートリアルマスターVO.
        /// </summary>
        private TutorialMasterVO m_tutorial;

        /// <summary>
        /// Finger pointer loaded on the first step that needs it and reused by chained steps; it is
        /// a separate object, so Dispose destroys it explicitly.
        /// </summary>
        private GameObject m_fingerNabigator;

        /// <summary>
        /// Circle highlight, loaded once and reused the same way as the finger, and also destroyed
        /// separately in Dispose.
        /// </summary>
        private GameObject m_circleNabigator;

        /// <summary>
        /// Start and goal of the finger's linear move; CreateFingerNabigator computes both before
        /// MoveNabigator reads them.
        /// </summary>
        private Vector3 m_moveStartPos = Vector3.zero;

        private Vector3 m_moveGoalPos = Vector3.zero;

        /// <summary>
        /// Invoked on the final step only when that step uses a dummy button.
        /// </summary>
        private Callback m_callback;

        /// <summary>
        /// Invoked on the final step whether or not a dummy button is used, just before Dispose.
        /// </summary>
        private Callback m_closeCallback;

        /// <summary>
        /// Gate for OnButton and OnBackKey: false while the window scales in and right after a tap,
        /// true once the 0.5 second scale-in ends or at once when the message is empty.
        /// </summary>
        private bool m_enabledTap = false;

        /// <summary>
        /// Static, so it outlives each window; SetTutorial writes only non-NONE scenes here, and
        /// ClearPrevScene resets it to NONE.
        /// </summary>
        private static TutorialMasterVO.TutorialScene m_prevScene = TutorialMasterVO.TutorialScene.NONE;

        /// <summary>
        /// 指定したチュートリアルシーンが前回のものと一致しているかを返却する.
        /// </summary>
        /// <param name="prevScene">前のシーン</param>
        /// <returns>前のチュートリアルと一致ならtrue</returns>
        public static bool IsPrevScene(TutorialMasterVO.TutorialScene prevScene)
        {
            return m_prevScene == prevScene;
        }

        /// <summary>
        /// 前回のシーン情報をクリアする.
        /// </summary>
        public static void ClearPrevScene()
        {
            m_prevScene = TutorialMasterVO.TutorialScene.NONE;
        }

        /// <summary>
        /// チュートリアルウィンドウを構築する.
        /// </summary>
        /// <returns>チュートリアルウィンドウ</returns>
        public static GameObject Build()
        {
            string path = "Prefab/Tutorial/CommonTutorialWindow";
            // The returned instance is not configured yet; SetTutorial and CommonTutorialSettings
            // still have to be called on its component.
            return AssetBundlesStorehouse.GetInstance.GetGameObject(path);
        }

        /// <summary>
        /// 一般チュートリアル画面が出ているかどうか.
        /// </summary>
        /// <returns>チュートリアル表示中ならtrue</returns>
        public static bool ExtstTutorialWindow()
        {
            return s_currentTutorialWindowNum > 0;
        }

        /// <summary>
        /// 実行中のチュートリアルに対してBackKeyを実行する.
        /// </summary>
        public static void InvokeCurrentTutorialBackKey()
        {
            // Unity's overloaded null check also catches a window that has been destroyed but is
            // still referenced here.
            if (s_currentTutorialWindow == null)
            {
                return;
            }
            // OnBackKey applies the same tap gate as a button tap, so the back key cannot skip a
            // step before its scale-in finishes.
            s_currentTutorialWindow.OnBackKey();
        }

        private void Awake()
        {

            s_currentTutorialWindow = this;

            s_currentTutorialWindowNum++;

        }

        private void OnDestroy()
        {

            s_currentTutorialWindowNum--;

            // The clamp keeps the count at zero or above.
            if (s_currentTutorialWindowNum < 0)
            {
                s_currentTutorialWindowNum = 0;
            }

        }

        private void Start()
        {
            // Shifts the whole window by the resolution offset, then runs sizing again, which
            // restarts the scale-in from zero for whatever text is set by this frame.
            AdaptResolutionPosition(gameObject);
            RecalcWindowSize();
        }

        private void AdaptResolutionPosition(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            // Adds the per-resolution camera offset to the object's local position and writes the
            // sum as its position; for example, (10, 20) with offset (2, -1) becomes (12, 19).
            ResolutionTable.Table table = GameUtils.GetResolutionTable();
            Vector3 position = go.transform.localPosition;
            position.x += table.cameraPositionX;
            position.y += table.cameraPositionY;
            go.transform.position = position;
        }

        /// <summary>
        /// チュートリアルで表示する文字列.
        /// </summary>
        /// <param name="tutorial">表示するチュートリアル</param>
        public void SetTutorial(TutorialMasterVO tutorial)
        {
            m_tutorial = tutorial;

            // A null record leaves m_tutorial null, which makes Open destroy the window.
            if (m_tutorial == null)
            {
                return;
            }

            // The text must be set before RecalcWindowSize, which measures the message's line
            // count and preferred width.
            SetTexts();

            RecalcWindowSize();

            RecalcWindowPosition();

            CreateNabigator();

            CreateDummyButton();

            TutorialMasterVO.TutorialScene scene = m_tutorial.GetTutorialScene();
            // A NONE scene leaves the previous scene recorded, so IsPrevScene still matches the
            // last step that carried a scene.
            if (scene == TutorialMasterVO.TutorialScene.NONE)
            {
                return;
            }
            m_prevScene = scene;
        }

        private void SetTexts()
        {
            Utils.SetText(m_message, m_tutorial.GetMessage());
        }

        /// <summary>
        /// 一般チュートリアルの共通パラメータを設定する.
        /// </summary>
        public void CommonTutorialSettings(Callback callback)
        {
            m_callback = callback;
            // Moves the renderers onto the ResultTutorial sorting layer, turns on the outside
            // mask, and routes the dummy button to OnButton.
            ChangeSortingLayer();
            EnabledMask();
            SetDummyListener();
        }

        /// <summary>
        /// CloseボタンのCallbackを設定する.
        /// </summary>
        public void SetCloseCallback(Callback closeCallback)
        {
            m_closeCallback = closeCallback;
        }

        private void ChangeSortingLayer()
        {
            UnityUtils.ChangeSortingLayers(gameObject, "ResultTutorial");
        }

        private void EnabledMask()
        {
            UnityUtils.SetActive(m_mask, true);
        }

        private void DisabledMask()
        {
            UnityUtils.SetActive(m_mask, false);
        }

        private void SetDummyListener()
        {
            UnityUtils.SetButtonListener(m_dummyButton, OnButton);
        }

        private void CreateDummyButton()
        {
            if (m_dummyButton == null)
            {
                return;
            }
            UnityUtils.SetActive(m_dummyButton.gameObject, true);
            RectTransform buttonRect = m_dummyButton.GetComponent<RectTransform>();
            if (buttonRect == null)
            {
                return;
            }
            Vector2 buttonSize;
            // With a dummy button, the record supplies its size; otherwise twice the screen size
            // is used so that it covers the screen, for example 1920x1080 gives 3840x2160.
            if (m_tutorial.UseDummyButton())
            {
                buttonSize = new Vector2(m_tutorial.GetDummyButtonWidth(), m_tutorial.GetDummyButtonHeight());
            }
            else
            {
                buttonSize = new Vector2(Screen.width * 2, Screen.height * 2);
            }
            buttonRect.sizeDelta = buttonSize;
            buttonRect.transform.position = DummyButtonPosition();
        }

        private Vector3 DummyButtonPosition()
        {
            // A scene object tagged for this tutorial's code takes precedence over the record's
            // fixed coordinates.
            Transform tutorialTag = GetTutorialTagPosition();
            if (tutorialTag != null)
            {
                return tutorialTag.position;
            }
            Vector3 buttonPosition = new Vector3(
                m_tutorial.GetDummyButtonPositionX(),
                m_tutorial.GetDummyButtonPositionY(),
                0);
            return buttonPosition;
        }

        private void RecalcWindowSize()
        {
            if (m_message == null || m_window == null)
            {
                return;
            }
            RectTransform rect = m_window.GetComponent<RectTransform>();
            RectTransform message = m_message.gameObject.GetComponent<RectTransform>();

            // Empty text collapses the window and the message to zero scale and enables taps at
            // once, so a step without text can still be dismissed.
            if (string.IsNullOrEmpty(m_message.text))
            {
                rect.sizeDelta = Vector2.zero;
                rect.localScale = Vector3.zero;
                message.localScale = Vector3.zero;
                m_enabledTap = true;
                return;
            }

            // Height grows with line count: two lines at font size 30 give 2*30 + 50 + 2*10 = 130,
            // and the width is the text's preferred width plus 100.
            int row = Utils.CountChar(m_message.text, '\n') + 1;
            float height = row * m_message.fontSize + 50 + row * 10;
            rect.sizeDelta = new Vector2(m_message.preferredWidth + 100, height);
            // The window and message both start at zero scale and grow to one over 0.5 seconds.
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

            // Taps stay blocked until the scale-in finishes, so a quick second tap cannot skip a
            // step in mid-animation.
            m_enabledTap = false;
            DelayAndRun(time, () => { m_enabledTap = true; });
        }

        private void RecalcWindowPosition()
        {
            // Uses the record's raw coordinates with no resolution offset, unlike the navigator
            // positions that come from fixed coordinates.
            m_windowParent.position = new Vector3(
                m_tutorial.GetPositionX(),
                m_tutorial.GetPositionY(),
                0);
        }

        private void OnBackKey()
        {
            // Until SetTutorial gives the window a record, the back key does nothing.
            if (m_tutorial == null)
            {
                return;
            }
            if (!m_enabledTap)
            {
                return;
            }
            OnButton();
        }

        private void CreateNabigator()
        {
            // Each navigator is shown or hidden per step, so chained steps can turn them on and
            // off independently.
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
            // Loaded on the first step that needs it and reused by later steps.
            if (m_fingerNabigator == null)
            {
                m_fingerNabigator = AssetBundlesStorehouse.GetInstance.GetGameObject(
                    "Prefab/Tutorial/FingerNavigator");
            }
            if (m_fingerNabigator == null)
            {
                return;
            }

            UnityUtils.SetActive(m_fingerNabigator, true);
            // The offset applied here is overwritten by MoveNabigator, which sets the position to
            // m_moveStartPos; that value carries its own offset.
            AdaptResolutionPosition(m_fingerNabigator);
            // Both positions must be computed before MoveNabigator runs, because it reads these
            // fields.
            m_moveStartPos = GetMoveNabigatorStartPosition();
            m_moveGoalPos = GetMoveNabigatorGoalPosition();
            MoveNabigator();

            RectTransform fingerRect = m_fingerNabigator.GetComponent<RectTransform>();
            if (fingerRect == null)
            {
                return;
            }
            fingerRect.transform.rotation = Quaternion.Euler(
                0,
                0,
                m_tutorial.GetFingerNavigatorRotation());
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
            if (circleRect == null)
            {
                return;
            }
            circleRect.transform.position = GetCircleNavigatorPosition();
            circleRect.transform.rotation = Quaternion.Euler(
                0,
                0,
                m_tutorial.GetCircleNavigatorRotation());

            // Only the child named Circle takes the record's X/Y scale factors; the root's scale
            // is left alone.
            Transform circle = m_circleNabigator.transform.FindChild("Circle");
            if (circle == null)
            {
                return;
            }
            circle.localScale = new Vector3(
                m_tutorial.GetCircleNabigatorScaleX(),
                m_tutorial.GetCircleNabigatorScaleY(),
                1);
        }

        private Vector3 GetCircleNavigatorPosition()
        {
            Transform tutorialTag = GetTutorialTagPosition();
            if (tutorialTag != null)
            {
                return tutorialTag.position;
            }
            Vector3 nabigatorPosition = new Vector3(
                m_tutorial.GetCircleNabigatorStartPositionX(),
                m_tutorial.GetCircleNabigatorStartPositionY(),
                0);
            // Fixed coordinates get the resolution camera offset, while a tag's transform position
            // is already in world space and is used unchanged.
            ResolutionTable.Table table = GameUtils.GetResolutionTable();
            nabigatorPosition.x += table.cameraPositionX;
            nabigatorPosition.y += table.cameraPositionY;
            return nabigatorPosition;
        }

        private bool IsResolutionPosition()
        {
            return true;
        }

        private void MoveNabigator()
        {
            // Also covers chained steps in which the finger is hidden or failed to load.
            if (!m_tutorial.DisplayNavigator() || m_fingerNabigator == null)
            {
                return;
            }
            m_fingerNabigator.transform.position = m_moveStartPos;
            float time = m_tutorial.GetNabigatorAnimationTime();
            // Moves the finger linearly from start to goal over the record's animation time.
            GameUtils.MoveToWithLinear(
                m_fingerNabigator, time, m_moveGoalPos, "MoveNabigator", gameObject);
        }

        private Vector3 GetMoveNabigatorStartPosition()
        {
            Transform tutorialTag = GetTutorialTagPosition();
            if (tutorialTag != null)
            {
                return tutorialTag.position;
            }
            Vector3 nabigatorPosition = new Vector3(
                m_tutorial.GetNabigatorStartPositionX(),
                m_tutorial.GetNabigatorStartPositionY(),
                0);
            ResolutionTable.Table table = GameUtils.GetResolutionTable();
            nabigatorPosition.x += table.cameraPositionX;
            nabigatorPosition.y += table.cameraPositionY;
            return nabigatorPosition;
        }

        private Vector3 GetMoveNabigatorGoalPosition()
        {
            // With a tag, the record's start-to-goal displacement is applied again from the tag.
            // For example, start (100, 200) and goal (100, 150) differ by (0, 50), so a tag at (5,
            // 3) yields (5, -47).
            Transform tutorialTag = GetTutorialTagPosition();

            Vector3 start = new Vector3(
                m_tutorial.GetNabigatorStartPositionX(),
                m_tutorial.GetNabigatorStartPositionY(),
                0);
            Vector3 goal = new Vector3(
                m_tutorial.GetNabigatorGoalPositionX(),
                m_tutorial.GetNabigatorGoalPositionY(),
                0);
            if(tutorialTag != null)
            {
                return tutorialTag.position - (start - goal);
            }
            ResolutionTable.Table table = GameUtils.GetResolutionTable();
            goal.x += table.cameraPositionX;
            goal.y += table.cameraPositionY;
            return goal;
        }

        public void Open()
        {
            // Without a record the window removes itself; with one, all setup has already happened
            // in SetTutorial.
            if (m_tutorial == null)
            {
                Destroy(gameObject);
                return;
            }

        }

        

        private void OnButton()
        {
            if (!m_enabledTap)
            {
                return;
            }
            // Cleared first so repeated taps are ignored until the next step's scale-in re-enables
            // input.
            m_enabledTap = false;
            // A child step reuses this window: SetTutorial swaps in the record and runs the
            // layout, the navigators and the tap gate again.
            if (m_tutorial.HaveChildTutorial())
            {
                SetTutorial(m_tutorial.GetNext());
                return;
            }
            // The main callback fires only for dummy-button steps; the close callback fires on
            // every final step before teardown.
            if (m_tutorial.UseDummyButton())
            {
                SafePerform(m_callback);
            }
            SafePerform(m_closeCallback);
            Dispose();
        }

        private void Dispose()
        {
            // Stops the scale tweens and resumes the cooking clock before destruction; the
            // navigators are separate objects and need their own Destroy calls.
            iTween.Stop(gameObject, "scale");
            GameUtils.RunCookingTime();
            Destroy(gameObject);

            if (m_fingerNabigator != null)
            {
                Destroy(m_fingerNabigator);
            }
            if (m_circleNabigator != null)
            {
                Destroy(m_circleNabigator);
            }
        }

        /// <summary>
        /// 受け取った値をスクリーン座標に変換。
        /// </summary>
        private Vector3 ToScreenPosition(Vector3 value)
        {
            Vector3 result = Vector3.zero;
            result.x = value.x / 1136 * Camera.main.pixelWidth;
            result.y = value.y / 640 * Camera.main.pixelHeight;
            return result;
        }

        private Transform GetTutorialTagPosition()
        {
            // The tag name is built from the record's code, so each step can point at its own
            // scene object; returns null when no object is found.
            string tagName = "TutorialTag_" + m_tutorial.GetCode();
            GameObject tutorialTag = FindGameObjectWithTag(tagName);
            if (tutorialTag != null)
            {
                return tutorialTag.transform;
            }
            return null;
        }
    }
}
