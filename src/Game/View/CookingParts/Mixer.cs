/*
 * Mixing station that takes a base food or a pre-topping foodstuff and mixes it over a timed
 * period. The food is first parented under the idle image. The StartMix coroutine then checks the
 * recipe, switches to the mixing image and accumulates scaled real time up to m_cookTime.
 * FinishMix shows the finished image and reports completion. Three image prefabs exist side by
 * side, and ChangeImages shows only the one matching m_state. UpdateKitchenVO must run before any
 * food is added, because it creates those images and reads the cook time.
 */
using Game.VO;
using Game.Lib;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Game.Common;

namespace Game.View.CookingParts
{
    /// <summary>
    /// マシェーも用
    /// 混ぜる用調理機器
    /// </summary>
    public class Mixer : CookingSpace
    {
        /// <summary>
        /// The values 0 to 2 match the prefab indices passed to GetMixerPrefabName in SetImages.
        /// </summary>
        private enum State
        {
            PRE = 0,
            MIX = 1,
            FINISHED = 2,
        }

        /// <summary>
        /// -1 means no looping processing sound is playing.
        /// </summary>
        private int m_seId = -1;

        /// <summary>
        /// Starts as PRE, the enum's zero value, so the idle image is shown first.
        /// </summary>
        private State m_state;
        private GameObject m_default;
        private GameObject m_mix;
        private GameObject m_finished;

        // クッキング時間
        private float m_cookTime;

        //前回アップデート通過時のタイム
        private float m_preRealTime;

        public Mixer() { }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// The images are recreated before ChangeImages runs so visibility is applied to the new
        /// objects, then the cook time is read from the kitchen data.
        /// </summary>
        protected override void UpdateKitchenVO()
        {
            // 画像を更新
            SetImages();

            // 見た目を変える
            ChangeImages();

            m_cookTime = m_kitchenVO.GetCookTime();
        }

        /// <summary>
        /// 画像を読み込む
        /// </summary>
        private void SetImages()
        {
            // Each old image is destroyed before it is reloaded, so a kitchen update never leaves
            // duplicate images.
            if (m_default != null)
            {
                Destroy(m_default);
            }
            m_default = SetPrefab(GetMixerPrefabName(0), transform);

            if (m_mix != null)
            {
                Destroy(m_mix);
            }
            m_mix = SetPrefab(GetMixerPrefabName(1), transform);

            if (m_finished != null)
            {
                Destroy(m_finished);
            }
            m_finished = SetPrefab(GetMixerPrefabName(2), transform);
        }

        /// <summary>
        /// 食材の追加
        /// </summary>
        public override bool AddFood(CommodityVO food)
        {
            // The food's state is set before the base call so the base logic sees it as being
            // prepared.
            food.SetState(CommodityVO.EState.PROCESS_PREPARATION);
            if (!base.AddFood(food))
            {
                return false;
            }

            ChangeImages();

            // The anchor is taken from the idle image; StartMix later moves the food under the
            // mixing image.
            Transform parent = m_default.transform.FindChild("Position");
            if (m_target == null)
            {
                return false;
            }
            m_target.transform.SetParent(
                parent,
                false);
            // Mixing starts right away once the food is placed; there is no separate start action.
            StartCoroutine(StartMix());

            return true;
        }

        public override bool AddFoodstuff(FoodstuffMasterVO master)
        {
            if (!base.AddFoodstuff(master))
            {
                return false;
            }

            Transform parent = m_default.transform.FindChild("Position");
            if (m_target == null)
            {
                return false;
            }
            m_target.transform.SetParent(
                parent,
                false);
            StartCoroutine(StartMix());

            return true;
        }

        /// <summary>
        /// 混ぜる
        /// </summary>
        private IEnumerator StartMix()
        {
            // レシピチェック
            List<int> types = m_food.GetOptionTypes();
            // The recipe is looked up from the base type and option types already added. With no
            // recipe, the coroutine ends and the mixer stays in PRE.
            RecipeMasterVO recipe = s_storege.GetRecipe(m_food.GetBaseType(), types);
            if (recipe == null)
            {
                yield break;
            }
            // ここまでの作り方と一緒だったらOK
            if (recipe.GetBaseType() == m_food.GetBaseType())
            {
                // When the recipe's base matches, every option type it lists must be among the
                // added ones. For example, recipe options {2, 5} against added {5} stop the mix
                // because 2 is missing.
                foreach (var type in recipe.GetOptionFoodTypes())
                {
                    bool match = false;
                    foreach (var t in types)
                    {
                        if (t == type)
                        {
                            match = true;
                            break;
                        }
                    }
                    if (!match)
                    {
                        yield break;
                    }
                }
            }

            m_state = State.MIX;
            m_food.SetState(CommodityVO.EState.PROCESS_START);

            // Any earlier loop sound is stopped first so only one plays at a time.
            if (m_seId != -1)
            {
                this.StopSe(m_seId);
            }
            m_seId = this.PlaySe(m_onProcessing,true);

            AddFoodPrefab();

            // The food moves to the Position child under Hand_under in the mixing image so it
            // appears inside the mixing animation.
            Transform parent = m_mix.transform.FindChild("Hand_under");
            parent = parent.FindChild("Position");
            m_target.transform.SetParent(
                parent,
                false);
            ChangeImages();

            float time = 0.0f;

            //コルーチンの始まりのリアルタイムを設定しておく
            m_preRealTime = Time.realtimeSinceStartup;

            // Time is measured with realtimeSinceStartup rather than Time.deltaTime, so
            // Time.timeScale has no effect. The cooking time scale is applied instead. With
            // m_cookTime 3 and a scale of 0.5, the mix takes about 6 real seconds.
            while (true)
            {
                //現在の時刻
                float timeNow = Time.realtimeSinceStartup;

                //デルタタイム(前回のアプデから今回のアプデ通過までのリアルタイム)
                float deltaTime = timeNow - m_preRealTime;

                //アプデ通過したら最新時刻を更新しておく
                m_preRealTime = timeNow;

                //リアルタイムに一応スケールをかけておく
                time += deltaTime * GameUtils.GetCookingTimeScale();

                // The comparison is strict, so mixing ends on the first frame after the
                // accumulated time passes the cook time.
                if (time > m_cookTime)
                {
                    FinishMix();
                    yield break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// 見た目を変える
        /// </summary>
        private void ChangeImages()
        {
            // Only one of the three images is visible at a time, chosen by m_state.
            Utils.EnabledGameObject(m_default, m_state == State.PRE);
            Utils.EnabledGameObject(m_mix, m_state == State.MIX);
            Utils.EnabledGameObject(m_finished, m_state == State.FINISHED);
        }

        /// <summary>
        /// 混ぜ終わる
        /// </summary>
        private void FinishMix()
        {
            // The state and the food's state change before the image refresh and food prefab
            // update, so both show the finished result.
            m_state = State.FINISHED;
            m_food.SetState(CommodityVO.EState.PROCESS_FINISH);
            ChangeImages();
            AddFoodPrefab();

            StopSe(m_seId);
            m_seId = -1;

            PlaySe(m_onProcessFinish, false);

            // Completion is reported last, after the images and sounds are settled.
            CookingProcessFinished();
        }

        /// <summary>
        /// A food is accepted only when the mixer is empty, the food's base type equals m_baseType
        /// and the food is not already deliverable. After that the base rules decide.
        /// </summary>
        public override bool CanAdd(CommodityVO commodity)
        {
            if (m_food != null)
            {
                return false;
            }

            if (commodity == null)
            {
                return false;
            }

            // タイプがベースであれば置ける
            if (commodity.GetBaseType() != m_baseType)
            {
                return false;
            }

            // 提供できる状態なら置けない
            if (commodity.CanDelivery())
            {
                return false;
            }

            return base.CanAdd(commodity);
        }

        public override bool CanAdd(FoodstuffMasterVO master)
        {
            if (master == null)
            {
                return false;
            }
            // Only foodstuffs that can be used as pre-toppings may go into the mixer.
            if( !master.CanBeforeTopping() )
            {
                return false;
            }

            return base.CanAdd(master);
        }

        /// <summary>
        /// タッチ開始
        /// </summary>
        public override void TouchBegan(Vector2 touchPos)
        {
            // Touches are ignored while mixing so the food cannot be grabbed mid-process.
            if (m_state == State.MIX)
            {
                return; // 混ぜている時は触れない
            }

            base.TouchBegan(touchPos);
        }

        /// <summary>
        /// タッチ終了
        /// </summary>
        public override bool TouchEnded(Vector2 touchPos, List<GameObject> drops)
        {
            if (m_state == State.MIX)
            {
                return false; // 混ぜている時は触れない
            }

            // Releasing without holding anything does nothing.
            if (!IsGrabbing())
            {
                return false;
            }

            bool result = base.TouchEnded(touchPos, drops);
            // When m_isAdded is false after the base release, the mixer returns to PRE and shows
            // the idle image.
            if (!m_isAdded)
            {
                // 混ぜる前の状態にする
                m_state = State.PRE;
                ChangeImages();
            }

            return result;
        }
    }
}
