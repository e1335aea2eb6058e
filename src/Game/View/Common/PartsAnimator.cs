/*
 * Plays configured entry and exit animations on this object. Each slot pairs an AnimationType with
 * values held in parallel lists at the same index. RunStartAnimation or RunFinishAnimation walks
 * the slots in order and starts a linear slide, a fade coroutine or a scale coroutine for each
 * one. All slots start at once and each waits out its own delay, so they run side by side rather
 * than one after another. The callback goes to DelayAndRun with the longest span plus delay among
 * the slots, and only the start run first applies the optional initial position, alpha and scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Lib;

namespace Game.View.Common
{
	/// <summary>
	/// パーツのアニメーション管理用クラス
	/// スライド・フェード・スケールを順に実行する
	/// </summary>
	public class PartsAnimator : Game.Common.MyMonoBehaviour {
        /// <summary>
        /// None has no switch case, so a None slot starts nothing, but its span and delay still
        /// count toward the callback wait.
        /// </summary>
        public enum AnimationType
        {
            None,
            Slide,
            Fade,
            Scale
        }
        /// <summary>
        /// Each flag enables the matching initial value below; Initialize applies only the enabled
        /// ones, and only before the start animation.
        /// </summary>
        public bool m_isInitPosition = false;
        public bool m_isInitAlpha = false;
        public bool m_isInitScale = false;

        public Vector3 m_initPosition = Vector3.zero;
        public float m_initAlpha = 1.0f;
        public float m_initScale = 1.0f;

        /// <summary>
        /// Caps how many start slots run; slots past this count are ignored, and a count larger
        /// than m_startTypes simply runs every type entry.
        /// </summary>
        public int m_startAnimationCount = 0;
        public int m_finishAnimationCount = 0;

        /// <summary>
        /// Parallel lists indexed by slot. Spans and delays need an entry for every slot that runs,
        /// whatever its type, and the value lists that a slot's type reads must reach that index or
        /// indexing throws. Only m_startIsAbsolutes may be shorter, since GetParam falls back to
        /// true.
        /// </summary>
        public List<AnimationType> m_startTypes = new List<AnimationType>();
        public List<Vector3> m_startAimPositions = new List<Vector3>();
        public List<float> m_startAlphas = new List<float>();
        public List<float> m_startAnimationSpans = new List<float>();
        public List<float> m_startAnimationDelays = new List<float>();
        public List<float> m_startScaleBeginScales = new List<float>();
        public List<float> m_startScaleEndScales = new List<float>();
        public List<bool> m_startIsAbsolutes = new List<bool>();

        /// <summary>
        /// Same layout and indexing rules as the start lists, read by RunFinishAnimation.
        /// </summary>
        public List<AnimationType> m_finishTypes = new List<AnimationType>();
        public List<Vector3> m_finishAimPositions = new List<Vector3>();
        public List<float> m_finishAlphas = new List<float>();
        public List<float> m_finishAnimationSpans = new List<float>();
        public List<float> m_finishAnimationDelays = new List<float>();
        public List<float> m_finishScaleBeginScales = new List<float>();
        public List<float> m_finishScaleEndScales = new List<float>();
        public List<bool> m_finishIsAbsolutes = new List<bool>();
        
        void Start()
        {
        }

        /// <summary>
        /// Called only from RunStartAnimation, so the finish animation begins from whatever state
        /// the object is already in.
        /// </summary>
        private void Initialize()
        {
            // 初期化
            if (m_isInitPosition)
            {
                transform.localPosition = m_initPosition;    
            }

            // アルファ
            if (m_isInitAlpha)
            {
                SetAlpha(m_initAlpha);
            }

            // スケール
            if (m_isInitScale)
            {
                // Z scale is kept at 1, the same as in the scale coroutines.
                transform.localScale = new Vector3(m_initScale, m_initScale, 1);
            }
        }

        /// <summary>
        /// 開始アニメーション実行
        /// </summary>
        /// <param name="callback"></param>
        public void RunStartAnimation(Game.Common.MyMonoBehaviour.Callback callback = null, bool useCookingScale = true)
        {
            // 初期化
            Initialize();

            int index = 0;
            float maxDelay = 0f;
            // Iterates the types rather than a count, so the number of slots run is the smaller of
            // m_startTypes.Count and m_startAnimationCount.
            foreach(AnimationType type in m_startTypes)
            {
                // アニメーションが多い場合は終了
                if (m_startAnimationCount <= index)
                {
                    break;
                }

                switch(type)
                {
                    // スライド
                    case AnimationType.Slide:
                    {
                        // A missing isAbsolute entry makes the slide absolute through GetParam.
                        Slide(m_startAimPositions[index], m_startAnimationSpans[index], m_startAnimationDelays[index], GetParam( m_startIsAbsolutes, index));
                    }
                    break;
                    // 消える
                    case AnimationType.Fade:
                    {
                        Fade(m_startAlphas[index], m_startAnimationSpans[index], m_startAnimationDelays[index]);
                    }
                    break;
                    // スケール
                    case AnimationType.Scale:
                    {
                        Scale(m_startScaleBeginScales[index], m_startScaleEndScales[index], m_startAnimationSpans[index], m_startAnimationDelays[index]);
                    }
                    break;
                }

                // ディレイ計算
                float delay = m_startAnimationSpans[index] + m_startAnimationDelays[index];

                // 最大ディレイが自身のディレイより小さい場合更新
                if (maxDelay < delay)
                {
                    // Keeps the longest span plus delay. For example, a slide with span 0.5 and
                    // delay 0.2 gives 0.7, and a fade with span 0.3 and delay 0 gives 0.3, so the
                    // callback waits 0.7 seconds. With no slots it stays 0.
                    maxDelay = delay;
                }

                index += 1;
            }

            // コールバック設定
            DelayAndRun(maxDelay, callback, useCookingScale);
        }

        /// <summary>
        /// 終了アニメーション実行
        /// </summary>
        /// <param name="callback"></param>
        public void RunFinishAnimation(Game.Common.MyMonoBehaviour.Callback callback = null)
        {
            int index = 0;
            float maxDelay = 0f;
            // Mirrors RunStartAnimation using the finish lists, skips Initialize, and always
            // passes true as the third DelayAndRun argument.
            foreach(AnimationType type in m_finishTypes)
            {
                // アニメーションが多い場合は終了
                if (m_finishAnimationCount <= index)
                {
                    break;
                }

                switch(type)
                {
                    // スライド
                    case AnimationType.Slide:
                    {
                        Slide(m_finishAimPositions[index], m_finishAnimationSpans[index], m_finishAnimationDelays[index], GetParam( m_finishIsAbsolutes, index));
                    }
                    break;
                    // 消える
                    case AnimationType.Fade:
                    {
                        Fade(m_finishAlphas[index], m_finishAnimationSpans[index], m_finishAnimationDelays[index]);
                    }
                    break;
                    // スケール
                    case AnimationType.Scale:
                    {
                        Scale(m_finishScaleBeginScales[index], m_finishScaleEndScales[index], m_finishAnimationSpans[index], m_finishAnimationDelays[index]);
                    }
                    break;
                }

                // ディレイ計算
                float delay = m_finishAnimationSpans[index] + m_finishAnimationDelays[index];

                // 最大ディレイが自身のディレイより小さい場合更新
                if (maxDelay < delay)
                {
                    maxDelay = delay;
                }

                index += 1;
            }

            // コールバック設定
            DelayAndRun(maxDelay, callback, true);
        }

        /// <summary>
        /// Returns list[index] when the list reaches that index and defaultParam otherwise, so a
        /// short list never throws here.
        /// </summary>
        private bool GetParam(List<bool> list, int index, bool defaultParam = true)
        {
            return list.Count > index ? list[index] : defaultParam;
        }

        /// <summary>
        /// スライド
        /// </summary>
        /// <param name="goalPos"></param>
        /// <param name="time"></param>
        /// <param name="delay"></param>
        private void Slide(Vector2 goalPos, float time, float delay, bool isAbsolute)
        {
            // Only x and y come from the goal, because the stored Vector3 is narrowed to the
            // Vector2 parameter; z is taken from the object's current world position.
            Vector3 pos = new Vector3( goalPos.x, goalPos.y, transform.position.z);

            // 絶対座標なら
            if (isAbsolute)
            {
                // Absolute slots call MoveToWithLinear and relative ones call MoveByWithLinear.
                // Both receive the span as the time and the slot delay, so the helper does the
                // waiting.
                GameUtils.MoveToWithLinear(gameObject, time, pos, string.Empty, null, delay);
            }
            // 相対座標なら
            else
            {
                GameUtils.MoveByWithLinear(gameObject, time, pos, string.Empty, null, delay);
            }
        }

        /// <summary>
        /// フェード
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        private void Fade(float alpha, float span, float delay)
        {
            // Any positive target fades in from 0, and a target of 0 or below fades out from 1.
            // For example, 0.8 goes from 0 to 0.8, and 0 goes from 1 to 0.
            if (0f < alpha) 
            {
                // アルファを上げる
                StartCoroutine( FadeIn( alpha, span, delay));
            }
            else 
            {
                // アルファを下げる
                StartCoroutine( FadeOut( alpha, span, delay));
            }
        }

        /// <summary>
        /// スケール
        /// </summary>
        /// <param name="beginScale"></param>
        /// <param name="endScale"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        private void Scale( float beginScale, float endScale, float span, float delay)
        {
            // Equal begin and end values go to ScaleDown, which snaps to the end value on the
            // first frame because its per-frame change is 0.
            if (beginScale < endScale)
            {
                // 拡大
                StartCoroutine( ScaleUp( beginScale, endScale, span, delay));
            }
            else
            {
                // 縮小
                StartCoroutine( ScaleDown( beginScale, endScale, span, delay));
            }
        }

        /// <summary>
        /// 拡大
        /// </summary>
        /// <param name="beginScale"></param>
        /// <param name="endScale"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private IEnumerator ScaleUp(float beginScale, float endScale, float span, float delay)
        {
            // ディレイ
            yield return new WaitForSeconds(delay);

            // 変化する量
            float addAlpha = endScale - beginScale;

            // スケール初期化
            transform.localScale = new Vector3( beginScale, beginScale, 1);

            // The begin scale is applied only after the delay, so the object keeps its earlier
            // scale while it waits. Each frame adds the total change times deltaTime/span, so the
            // change takes about span seconds: from 0.5 to 1.0 over 0.25 s at 0.02 s per frame
            // adds 0.04 per frame. Overshoot on the last frame is clamped to endScale.
            while(true)
            {
                beginScale += addAlpha * (Time.deltaTime / span);

                // 終点に到達した
                if (endScale <= beginScale) 
                {
                    beginScale = endScale;
                    transform.localScale = new Vector3( beginScale, beginScale, 1);
                    break;
                }

                // 設定
                transform.localScale = new Vector3( beginScale, beginScale, 1);

                // 次のﾌﾚｰﾑまで待機
                yield return new WaitForSeconds(0);
            }
        }

        /// <summary>
        /// 縮小
        /// </summary>
        /// <param name="beginScale"></param>
        /// <param name="endScale"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private IEnumerator ScaleDown(float beginScale, float endScale, float span, float delay)
        {
            // ディレイ
            yield return new WaitForSeconds(delay);

            // 変化する量
            float addAlpha = endScale - beginScale;

            // スケール初期化
            transform.localScale = new Vector3( beginScale, beginScale, 1);

            // Mirror of ScaleUp for shrinking. The change is negative, and the loop ends once the
            // value reaches or passes endScale.
            while(true)
            {
                beginScale += addAlpha * (Time.deltaTime / span);

                // 終点に到達した
                if (beginScale <= endScale) 
                {
                    beginScale = endScale;
                    transform.localScale = new Vector3( beginScale, beginScale, 1);
                    break;
                }

                // 設定
                transform.localScale = new Vector3( beginScale, beginScale, 1);

                // 次のﾌﾚｰﾑまで待機
                yield return new WaitForSeconds(0);
            }
        }

        /// <summary>
        /// FadeIn
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private IEnumerator FadeIn( float alpha, float span, float delay) 
        {
            // アルファを初期化
            SetAlpha(0);

            // ディレイ
            yield return new WaitForSeconds(delay);

            // 現在の透明度
            float curAlpha = 0;

            // 変化する量
            float addAlpha = alpha;

            // Alpha was set to 0 before the delay, so the object stays hidden while waiting. It
            // then climbs by target*deltaTime/span per frame and is clamped to the target on the
            // final frame.
            while(true)
            {
                curAlpha += addAlpha * (Time.deltaTime / span);

                // 目標値に到達
                if (alpha <= curAlpha) 
                {
                    curAlpha = alpha;
                    SetAlpha(curAlpha);
                    break;
                }

                // 透明度設定
                SetAlpha(curAlpha);

                // 次のﾌﾚｰﾑまで待機
                yield return new WaitForSeconds(0);
            }
        }

        /// <summary>
        /// FadeOut
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="span"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private IEnumerator FadeOut( float alpha, float span, float delay) 
        {
            // ディレイ
            yield return new WaitForSeconds(delay);

            // 現在の透明度
            float curAlpha = 1f;

            // 変化する量
            float addAlpha = alpha - 1;

            // Unlike FadeIn, alpha is left alone during the delay and then restarts at 1, whatever
            // it was. It falls by (1 - target)*deltaTime/span per frame and is clamped to the
            // target; for example, target 0 over 0.5 s at 0.02 s per frame drops 0.04 per frame.
            while(true)
            {
                curAlpha += addAlpha * (Time.deltaTime / span);

                // 目標値に到達
                if (curAlpha <= alpha) 
                {
                    curAlpha = alpha;
                    SetAlpha(curAlpha);
                    break;
                }

                // 透明度設定
                SetAlpha(curAlpha);

                // 次のﾌﾚｰﾑまで待機
                yield return new WaitForSeconds(0);
            }
        }

        /// <summary>
        /// Changes only the alpha channel and keeps each colour's RGB. It covers every Image and
        /// Text that GetComponentsInChildren returns: this object plus, by default, only active
        /// children.
        /// </summary>
        private void SetAlpha( float alpha)
        {
            // 設定 - イメージ
            var images = gameObject.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                var c = image.color;
                c.a = alpha;
                image.color = c;
            }

            // 設定 - テキスト
            var texts = gameObject.GetComponentsInChildren<Text>();
            foreach (var text in texts) {
                var c = text.color;
                c.a = alpha;
                text.color = c;
            }
        }
    }
}
