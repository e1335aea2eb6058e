/*
 * Moves the walking character popup from its current position to a target over a fixed time, and
 * shows an optional speech balloon in the same way as the waiting popup. MoveTo records the start
 * time, the start and target positions and the completion callback, then starts the walking sound.
 * Update interpolates the position each frame until the time runs out. It then stops the sound,
 * snaps to the target, runs the callback and disables the component. A negative m_startTime marks
 * that no move is in progress.
 */
namespace Game.View.MdCollabo
{
    using Game.Common;
    using Core;

    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// McDonald'sコラボ イベントシーン ポップアップ「歩行」クラス.
    /// </summary>
    public class MdCollaboDonaldWalk : BasePopup
    {
        /// <summary>
        /// [InspectorField]風船.
        /// </summary>
        [SerializeField]
        private GameObject m_balloon;

        /// <summary>
        /// [InspectorField]テキスト.
        /// </summary>
        [SerializeField]
        private Text m_text;

        /// <summary>
        /// [InspectorField]SE.
        /// </summary>
        [SerializeField]
        private SoundManager.Se m_se;

        /// <summary>
        /// 移動開始位置.
        /// </summary>
        private Vector3 m_startPosition;

        /// <summary>
        /// 移動終点位置.
        /// </summary>
        private Vector3 m_targetPosition;

        /// <summary>
        /// 移動時間.
        /// </summary>
        private float time = 1.5f;

        /// <summary>
        /// 移動開始時間.
        /// </summary>
        private float m_startTime = -1;

        /// <summary>
        /// コールバック.
        /// </summary>
        private MyMonoBehaviour.Callback m_callback;

        /// <summary>
        /// Handle of the sound started by MoveTo, or -1 when none is being tracked, so Update stops
        /// the sound at most once.
        /// </summary>
        private int m_seIndex = -1;


        /// <summary>
        /// Build.
        /// </summary>
        /// <returns>Build</returns>
        public static GameObject Build()
        {
            return BasePopup.Build(
                "Prefab/McDonald'sUI/Ronald_walk",
                new Param(false, false, false));
        }

        /// <summary>
        /// テキストを設定する。
        /// </summary>
        /// <param name="text">表示するテキスト</param>
        public void SetText(string text)
        {
            bool bActive = text != null && text.Length > 0;

            this.SetActive(this.m_balloon, bActive);
            this.SetActive(this.m_text, bActive);
            if (bActive)
            {
                this.SetText(this.m_text, text);
            }
        }

        /// <summary>
        /// フィールド内移動
        /// </summary>
        /// <param name="targetPosition">移動先</param>
        /// <param name="callback">完了時のコールバック</param>
        public void MoveTo(Vector3 targetPosition, MyMonoBehaviour.Callback callback)
        {
            // Time.timeSinceLevelLoad counts seconds since the scene loaded, so the progress of
            // the move is measured from this moment.
            this.m_startTime = Time.timeSinceLevelLoad;

            this.m_startPosition = this.transform.position;
            this.m_targetPosition = targetPosition;
            this.m_callback = callback;

            // The handle returned by PlaySe is kept so the sound can be stopped when the move
            // ends.
            m_seIndex = this.PlaySe(this.m_se, null, true);
        }

        private void Update()
        {
            // A negative start time means no move has begun or the last one has already finished,
            // so the position is left alone.
            if (this.m_startTime < 0)
            {
                return;
            }

            float elapsedTime = Time.timeSinceLevelLoad - this.m_startTime;

            // The move finishes once more than time seconds (1.5 by default) have passed since
            // MoveTo.
            if (elapsedTime > time)
            {
                if (m_seIndex != -1)
                {
                    this.StopSe(this.m_seIndex);
                    m_seIndex = -1;
                }

                this.m_startTime = -1;
                this.transform.position = this.m_targetPosition;
                // The callback runs after the position is set, so it sees the character already at
                // the target.
                MyMonoBehaviour.SafePerform(this.m_callback);
                // Disabling the component stops Unity from calling Update on it.
                this.enabled = false;
            }
            // Ratio is the share of the move time already used: with 0.75 s elapsed out of 1.5 s
            // it is 0.5, which places the character halfway. On the finishing frame the ratio is
            // above 1, and Vector3.Lerp clamps it to 1, so the character stays on the target.
            float ratio = elapsedTime / time;

            this.transform.position = Vector3.Lerp(this.m_startPosition, this.m_targetPosition, ratio);
        }
    }
}
