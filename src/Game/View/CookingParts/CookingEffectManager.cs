/*
 * Shows the cooking stage's feedback effects: combo popups, delivery rating badges, the
 * expire-combo effect, endless-mode delivery and miss effects, and the clear, cost, money and
 * stage-end effects. Caching fills pools keyed by prefab path with four inactive copies of each
 * prefab. Each Get helper takes the front pooled object, or loads a fresh one when the pool is
 * empty or missing. Animation or Effect callbacks deactivate the object and put it back in its
 * pool. The single instance is reached through GetInstance, which builds a host object that
 * survives scene loads; Dispose destroys that host.
 */
using Core;
using Game.Assets;
using Game.Common;
using Game.Lib;
using Game.Scene;
using Game.View.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Game.View.CookingParts
{
    public class CookingEffectManager : MyMonoBehaviour
    {
        public static CookingEffectManager s_instance = null;
        private static readonly string EFFECT_PERFECT = "Prefab/Stage/Common/Particle/Perfect";
        private static readonly string EFFECT_EXELENT = "Prefab/Stage/Common/Particle/Exellent";
        private static readonly string EFFECT_GREAT = "Prefab/Stage/Common/Particle/Great";
        private static readonly string EFFECT_GET_MONEY = "Prefab/Stage/Common/Coin_animation_01";
        private static readonly string EFFECT_GET_MONEY_2 = "Prefab/Stage/Common/Coin_animation_02";
        private static readonly string EFFECT_STAGE_CLEAR = "Prefab/Stage/Common/Particle/Clear";
        private static readonly string EFFECT_STAGE_FAILED = "Prefab/Stage/Common/Particle/Failed";
        private static readonly string EFFECT_STAGE_TIMEUP = "Prefab/Stage/Common/Particle/Timeup";
        private static readonly string EFFECT_STAGE_FINISH = "Prefab/Stage/Common/Particle/Finished";
        private static readonly string EFFECT_ENDLESS_DELIVERIED = "Prefab/Stage/Common/Particle/EndlessDeliveried";
        private static readonly string EFFECT_ENDLESS_PERFECT_DELIVERIED = "Prefab/Stage/Common/Particle/EndlessPerfectDeliveried";
        private static readonly string EFFECT_ENDLESS_MISS = "Prefab/Stage/Common/Particle/EndlessMiss";
        private static GameObject m_parent = null;
        /// <summary>
        /// Each key is an exclusive upper bound on the combo count for its prefab. ComboEffect
        /// walks these entries and takes the first key above the combo, so a combo of 3 gives
        /// "Combo", 20 gives Combo_02 and 74 gives Combo_05.
        /// </summary>
        private static Dictionary<int, string> EFFECT_COMBOS = new Dictionary<int, string> {
            {5, "Prefab/Stage/Common/Particle/Combo"},
            {19, "Prefab/Stage/Common/Particle/Combo_01"},
            {33, "Prefab/Stage/Common/Particle/Combo_02"},
            {47, "Prefab/Stage/Common/Particle/Combo_03"},
            {61, "Prefab/Stage/Common/Particle/Combo_04"},
            {75, "Prefab/Stage/Common/Particle/Combo_05"},
        };

        /// <summary>
        /// Effect of the combo popup now on screen. A newer combo force-finishes it so only one
        /// popup shows at a time, and the popup's own callback clears it.
        /// </summary>
        private Effect m_preCombo;
        /// <summary>
        /// Pools hold inactive, pre-instantiated objects, and each list is keyed by the prefab path
        /// used to load it.
        /// </summary>
        private Dictionary<string, List<GameObject>> m_comboEffects
                            = new Dictionary<string, List<GameObject>>();
        private Dictionary<string, List<GameObject>> m_deliveryEffects
                            = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// The expire-combo effect has a single prefab, so a plain list is enough for its pool.
        /// </summary>
        private List<GameObject> m_expireComboEffects = new List<GameObject>();
        private Dictionary<string, List<GameObject>> m_endlessDeliveriedEffects
                            = new Dictionary<string, List<GameObject>>();
        private List<GameObject> m_endlessMissEffects = new List<GameObject>();

        /// <summary>
        /// Only logs when an instance already exists; construction still goes ahead.
        /// </summary>
        private CookingEffectManager() {
            if (s_instance != null) {
                DebugLog("CookingEffectManager is singleton.");
            }
        }

        /// <summary>
        /// Rebuilds the pools for a stage: combo and expire-combo pools always, endless delivery
        /// and miss pools in endless mode, and the perfect, excellent and great pools otherwise.
        /// The expire-combo list is not cleared here, so each call appends four more objects to it.
        /// </summary>
        public void Caching(bool isEndless) {
            // combo
            m_comboEffects.Clear();
            // The combo dictionary is cleared first because CachingComboEffects uses
            // Dictionary.Add, which throws on a key that is already present.
            CachingComboEffects();

            // expire combo
            CachingExpireComboEffects();

            if (isEndless) {
                m_endlessDeliveriedEffects.Clear();
                m_endlessMissEffects.Clear();
                // endless deliveried
                CachingEndlessDeliveriedEffects(EFFECT_ENDLESS_DELIVERIED);
                CachingEndlessDeliveriedEffects(EFFECT_ENDLESS_PERFECT_DELIVERIED);
                // endless miss
                CachingEndlessMissEffects();
            } else {
                // Clearing first lets Caching run again for a new stage without
                // CachingDeliveryEffects hitting a duplicate key.
                m_deliveryEffects.Clear();
                // perfect, exelent, great
                CachingDeliveryEffects(EFFECT_PERFECT);
                CachingDeliveryEffects(EFFECT_EXELENT);
                CachingDeliveryEffects(EFFECT_GREAT);
            }
        }

        /// <summary>
        /// For every combo tier, loads the prefab from the "stage_common" bundle and makes four
        /// copies. Each copy goes on the cache layer, its Effect is kept alive and reset, and it is
        /// deactivated before being pooled.
        /// </summary>
        private void CachingComboEffects() {
            foreach (var kv in EFFECT_COMBOS) {
                var es = new List<GameObject>();
                var g = AssetBundlesStorehouse.GetInstance.GetPrefab(kv.Value, "stage_common");
                // Four copies per prefab is the pool's starting size; when it runs dry, the
                // getters load extra objects instead.
                for (int i = 0; i < 4; i++) {
                    var e = GameObject.Instantiate(g) as GameObject;
                    e.layer = LayerIndex.CACHE_LAYER;
                    var comp = e.GetComponent<Effect>();
                    DontDestroyEffect(comp);
                    e.SetActive(false);
                    es.Add(e);
                }
                m_comboEffects.Add(kv.Value, es);
            }
        }

        /// <summary>
        /// Registers the key before filling it. A second call with the same name throws, which is
        /// why Caching clears the dictionary first.
        /// </summary>
        private void CachingDeliveryEffects(string name) {
            m_deliveryEffects.Add(name, new List<GameObject>());
            var g = AssetBundlesStorehouse.GetInstance.GetPrefab(name, "stage_common");
            for (int i = 0; i < 4; i++) {
                var e = GameObject.Instantiate(g) as GameObject;
                e.layer = LayerIndex.CACHE_LAYER;
                var comp = e.GetComponent<Effect>();
                DontDestroyEffect(comp);
                e.SetActive(false);
                m_deliveryEffects[name].Add(e);
            }
        }

        private void CachingExpireComboEffects() {
            var g = AssetBundlesStorehouse.GetInstance.GetPrefab("Prefab/Stage/Common/Particle/ExpireCombo", "stage_common");
            for (int i = 0; i < 4; i++) {
                var e = GameObject.Instantiate(g) as GameObject;
                e.layer = LayerIndex.CACHE_LAYER;
                var comp = e.GetComponent<Effect>();
                DontDestroyEffect(comp);
                e.SetActive(false);
                m_expireComboEffects.Add(e);
            }
        }

        /// <summary>
        /// Same four-copy pooling as the combo tiers, but for one endless delivery prefab per call.
        /// </summary>
        private void CachingEndlessDeliveriedEffects(string prefabName) {
            var eds = new List<GameObject>();
            GameObject g = AssetBundlesStorehouse.GetInstance.GetPrefab(prefabName, "stage_common");
            for (int i = 0; i < 4; i++) {
                var e = GameObject.Instantiate(g) as GameObject;
                e.layer = LayerIndex.CACHE_LAYER;
                var comp = e.GetComponent<Effect>();
                DontDestroyEffect(comp);
                e.SetActive(false);
                eds.Add(e);
            }
            m_endlessDeliveriedEffects.Add(prefabName, eds);
        }

        private void CachingEndlessMissEffects() {
            var g = AssetBundlesStorehouse.GetInstance.GetPrefab(EFFECT_ENDLESS_MISS, "stage_common");
            for (int i = 0; i < 4; i++) {
                var e = GameObject.Instantiate(g) as GameObject;
                e.layer = LayerIndex.CACHE_LAYER;
                var comp = e.GetComponent<Effect>();
                DontDestroyEffect(comp);
                e.SetActive(false);
                m_endlessMissEffects.Add(e);
            }
        }

        /// <summary>
        /// Skips prefabs without an Effect component. Otherwise it marks the Effect not to destroy
        /// itself and restarts its timer, so the object can be reused.
        /// </summary>
        private void DontDestroyEffect(Effect effect) {
            if (effect != null) {
                effect.DontDestroy();
                effect.ResetTime();
            }
        }

        /// <summary>
        /// Creates the host GameObject lazily on the first call and marks it DontDestroyOnLoad, so
        /// the component and its pools persist across scene changes.
        /// </summary>
        public static CookingEffectManager GetInstance() {
            if (s_instance == null) {
                m_parent = new GameObject("CookingEffectManager");
                s_instance = m_parent.AddComponent<CookingEffectManager>();
                GameObject.DontDestroyOnLoad(m_parent);
            }
            return s_instance;
        }

        /// <summary>
        /// Stops this component's coroutines before destroying the host object. s_instance is not
        /// reset here.
        /// </summary>
        public void Dispose() {
            if (m_parent != null) {
                StopAllCoroutines();
                GameObject.Destroy(m_parent);
            }
        }

        /// <summary>
        /// Removes and returns the oldest pooled copy. With no pool entry or an empty list, it
        /// loads a new object, which may be null; callers check for that.
        /// </summary>
        private GameObject GetComboEffect(string prefabName) {
            List<GameObject> es;
            m_comboEffects.TryGetValue(prefabName, out es);
            if (es != null) {
                if (es.Count > 0) {
                    var g = es[0];
                    es.RemoveAt(0);
                    return g;
                }
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName);
        }

        /// <summary>
        /// Returns a finished popup to its pool. If no pool exists for the path, the object is just
        /// left inactive.
        /// </summary>
        private void SetComboEffect(string prefabName, GameObject go) {
            List<GameObject> es;
            m_comboEffects.TryGetValue(prefabName, out es);
            if (es != null) {
                es.Add(go);
            }
        }

        /// <summary>
        /// Does nothing below a combo of 2. Otherwise it picks the tier prefab, places it at the
        /// given x and y, scales it to 1.35 and writes the combo count into its Text. It then
        /// registers a callback that deactivates and repools it, finishes the previous popup, and
        /// plays the combo sound.
        /// </summary>
        public void ComboEffect(Vector2 position, CookingRecordVO recordVO) {
            if (recordVO.GetCombo() < 2) {
                return;
            }

            // Fallback for combos of 75 or more, where no key in the table is larger than the
            // count.
            var prefabName = EFFECT_COMBOS[75];
            foreach (var kv in EFFECT_COMBOS) {
                if (recordVO.GetCombo() < kv.Key) {
                    prefabName = kv.Value;
                    break;
                }
            }

            var effect = GetComboEffect(prefabName);
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            // Only x and y come from the caller; z stays at the prefab's own depth.
            effect.transform.position = new Vector3(position.x, position.y, effect.transform.position.z);
            effect.transform.localScale = new Vector3(1.35f, 1.35f);
            effect.SetActive(true);

            var text = effect.GetComponentInChildren<Text>();
            if (text != null) {
                SetText(text, recordVO.GetCombo());
            }

            var e = effect.GetComponent<Effect>();
            if (e != null) {
                e.ResetTime();
                e.SetCallback(() => {
                    effect.SetActive(false);
                    SetComboEffect(prefabName, effect);
                    // Clearing m_preCombo here stops a later combo from force-finishing a popup
                    // that has already gone back to the pool.
                    m_preCombo = null;
                });
            }

            // The new Effect is stored only after the old one is force-finished. If ForceFinish
            // runs the old callback straight away, that callback nulls m_preCombo, and this order
            // keeps the new popup tracked.
            if (m_preCombo != null) {
                m_preCombo.ForceFinish();
            }
            m_preCombo = e;

            SoundManager.getInstance.PlaySe(SoundManager.Se.Combo);
        }

        /// <summary>
        /// Same take-from-front-or-load pattern as GetComboEffect, for the rating badges.
        /// </summary>
        private GameObject GetDeliveryEffect(string prefabName) {
            List<GameObject> es;
            m_deliveryEffects.TryGetValue(prefabName, out es);
            if (es != null) {
                if (es.Count > 0) {
                    var g = es[0];
                    es.RemoveAt(0);
                    return g;
                }
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName);
        }

        private void SetDeliveryEffect(string prefabName, GameObject go) {
            List<GameObject> es;
            m_deliveryEffects.TryGetValue(prefabName, out es);
            if (es != null) {
                es.Add(go);
            }
        }

        /// <summary>
        /// Shows the rating badge 70 units above the customer's stop position. When the start
        /// animations end, the badge is cleaned up and repooled. For a perfect delivery it then
        /// flies to headerPos and calls addPerfect on arrival.
        /// </summary>
        public void DeliveryCompleteEffect(
            Customer customer, CookingRecordVO recordVO, MyMonoBehaviour.Callback addPerfect,
            Vector3 touchPos, Vector3 headerPos)
        {
            var prefabName = GetCompleteEffectName(customer.GetCustomer(), recordVO);
            // An empty name means the delivery rated below great, so no badge is shown.
            if (string.IsNullOrEmpty(prefabName)) {
                return;
            }
            var effect = GetDeliveryEffect(prefabName);
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.localPosition = customer.GetStopPosition()
                                + new Vector3(0, 70, 0);
            // The scale is captured before any animation runs so it can be restored before the
            // object goes back to the pool.
            Vector3 originalScale = effect.transform.localScale;
            effect.SetActive(true);

            var animations = effect.GetComponentsInChildren<PartsAnimator>();
            foreach (var anime in animations) {
                anime.RunStartAnimation(() => {
                    // iTween clear
                    var tweens = effect.GetComponents<iTween>();
                    foreach (var tween in tweens) {
                        GameObject.Destroy(tween);
                    }
                    // Scale clear
                    effect.transform.localScale = originalScale;
                    effect.SetActive(false);
                    // キャッシュする
                    SetDeliveryEffect(prefabName, effect);
                });
            }

            var e = effect.GetComponent<Effect>();
            if (e != null) {
                // Objects loaded by the fallback path never went through DontDestroyEffect, so the
                // same preparation is done here.
                e.DontDestroy();
                e.ResetTime();
            }

            if (customer.GetCustomer().IsPerfect()) {
                // Waits 1.2 s, then flies at a speed tied to distance: 0.0003 s per unit, so 1000
                // units takes 0.3 s. addPerfect is called after that same time, when the badge
                // arrives.
                DelayAndRun(1.2f, () => {
                    var distance = UnityUtils.Distance2D(headerPos, effect.transform.position);
                    var sec = distance * 0.0003f;
                    GameUtils.MoveToWithLinear(effect, sec, headerPos, string.Empty);
                    DelayAndRun(sec, addPerfect, true);
                });
            }
        }

        /// <summary>
        /// Pool getter for the single expire-combo prefab; it loads a new object when the list is
        /// empty.
        /// </summary>
        private GameObject GetExpireComboEffect() {
            if (m_expireComboEffects != null) {
                if (m_expireComboEffects.Count > 0) {
                    var go = m_expireComboEffects[0];
                    m_expireComboEffects.RemoveAt(0);
                    return go;
                }
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/ExpireCombo");
        }

        private void SetExpireComboEffect(GameObject go) {
            if (m_expireComboEffects != null) {
                m_expireComboEffects.Add(go);
            }
        }

        /// <summary>
        /// Skips when the record shows no combo. A null record does not skip. The effect is placed
        /// at the customer's stop position, repooled by its Effect callback, and followed by the
        /// cancel sound.
        /// </summary>
        public void ExpireComboEffect(Customer customer, CookingRecordVO recordVO) {
            if (recordVO != null && recordVO.GetCombo() <= 0) {
                return;
            }

            var effect = GetExpireComboEffect();
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.localPosition = customer.GetStopPosition();
            effect.SetActive(true);

            var e = effect.GetComponent<Effect>();
            if (e != null) {
                e.DontDestroy();
                e.ResetTime();
                e.SetCallback(() => {
                    effect.SetActive(false);
                    SetExpireComboEffect(effect);
                });
            }

            SoundManager.getInstance.PlaySe(SoundManager.Se.Cancel);
        }

        /// <summary>
        /// Uses TryGetValue's result directly, so a missing key goes straight to loading a new
        /// object.
        /// </summary>
        private GameObject GetEndlessDeliveriedEffect(string prefabName) {
            List<GameObject> eds;
            if (m_endlessDeliveriedEffects.TryGetValue(
                prefabName, out eds))
            {
                if (eds.Count > 0) {
                    var ed = eds[0];
                    eds.RemoveAt(0);
                    return ed;
                }
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName);
        }

        /// <summary>
        /// Shows the perfect or normal endless delivery effect 70 units above the customer. It
        /// repools the effect when its animations end, and after 1.2 s flies it to headerPos before
        /// calling finished.
        /// </summary>
        public void EndlessDeliveriedEffect(
            Customer customer, CookingRecordVO recordVO, Vector3 touchPos, Vector3 headerPos, MyMonoBehaviour.Callback finished)
        {
            var prefabName = GetEndlessDeliveriedEffectName(customer.GetCustomer(), recordVO);
            var effect = GetEndlessDeliveriedEffect(prefabName);
            if (effect == null || customer == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.localPosition = customer.GetStopPosition()
                                + new Vector3(0, 70, 0);
            effect.SetActive(true);

            var originalScale = effect.transform.localScale;
            var animations = effect.GetComponentsInChildren<PartsAnimator>();
            foreach (var anime in animations) {
                anime.RunStartAnimation(() => {
                    // Unity's == null is also true for destroyed objects, so an effect destroyed
                    // meanwhile is not touched.
                    if (effect == null) {
                        return;
                    }
                    // iTween clear
                    var tweens = effect.GetComponents<iTween>();
                    foreach (var tween in tweens) {
                        GameObject.Destroy(tween);
                    }
                    // Scale clear
                    effect.transform.localScale = originalScale;
                    effect.SetActive(false);
                    // キャッシュする
                    if (m_endlessDeliveriedEffects == null) {
                        return;
                    }
                    List<GameObject> eds;
                    // Creates the pool entry when it is missing, so objects from the fallback load
                    // are kept even if Caching did not run in endless mode.
                    if (m_endlessDeliveriedEffects.TryGetValue(prefabName, out eds)) {
                        eds.Add(effect);
                    } else {
                        eds = new List<GameObject>();
                        eds.Add(effect);
                        m_endlessDeliveriedEffects.Add(prefabName, eds);
                    }
                });
            }

            // Runs for every endless delivery, not only perfect ones. finished is still called if
            // the effect is gone by then, so the caller's flow continues.
            DelayAndRun(1.2f, () => {
                if (effect == null) {
                    SafePerform(finished);
                    return;
                }
                var distance = UnityUtils.Distance2D(headerPos, effect.transform.position);
                var sec = distance * 0.0003f;
                GameUtils.MoveToWithLinear(effect, sec, headerPos, string.Empty);
                DelayAndRun(sec, finished, true);
            });
        }

        /// <summary>
        /// Only the perfect flag matters in endless mode; every other rating uses the normal
        /// delivery effect.
        /// </summary>
        private string GetEndlessDeliveriedEffectName(CustomerVO customerVO, CookingRecordVO recordVO) {
            if (customerVO.IsPerfect()) {
                return EFFECT_ENDLESS_PERFECT_DELIVERIED;
            } else {
                return EFFECT_ENDLESS_DELIVERIED;
            }
        }

        /// <summary>
        /// Pool getter for the endless miss effect; it loads a new one when the list is empty.
        /// </summary>
        private GameObject GetEndlessDeliveryFailedEffect() {
            if (m_endlessMissEffects.Count > 0) {
                var eds = m_endlessMissEffects[0];
                m_endlessMissEffects.RemoveAt(0);
                return eds;
            }
            return AssetBundlesStorehouse.GetInstance.GetGameObject(EFFECT_ENDLESS_MISS);
        }

        /// <summary>
        /// Places the miss effect at the customer's stop position with no offset. It repools the
        /// effect after its animations, and after 1.2 s flies it to headerPos using the same 0.0003
        /// s per unit timing before calling finished.
        /// </summary>
        public void EndlessDeliveryFailedEffect(
            Customer customer, Vector3 headerPos, MyMonoBehaviour.Callback finished)
        {
            var effect = GetEndlessDeliveryFailedEffect();
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.localPosition = customer.GetStopPosition();
            effect.SetActive(true);

            var originalScale = effect.transform.localScale;
            var animations = effect.GetComponentsInChildren<PartsAnimator>();
            foreach (var anime in animations) {
                anime.RunStartAnimation(() => {
                    // iTween clear
                    var tweens = effect.GetComponents<iTween>();
                    foreach (var tween in tweens) {
                        GameObject.Destroy(tween);
                    }
                    // Scale clear
                    effect.transform.localScale = originalScale;
                    effect.SetActive(false);
                    // キャッシュする
                    m_endlessMissEffects.Add(effect);
                });
            }

            DelayAndRun(1.2f, () => {
                var distance = UnityUtils.Distance2D(headerPos, effect.transform.position);
                var sec = distance * 0.0003f;
                GameUtils.MoveToWithLinear(effect, sec, headerPos, string.Empty);
                DelayAndRun(sec, finished, true);
            });
        }

        /// <summary>
        /// Builds the prefab path from the star count formatted by Utils.ZeroPadding with width 2.
        /// The object is not pooled and is returned to the caller, possibly null.
        /// </summary>
        public GameObject ClearEffect(int starNum) {
            var prefabName = "Prefab/Stage/Common/Particle/Clear_Effect_"
                                    + Utils.ZeroPadding(starNum, 2);
            var effect = AssetBundlesStorehouse.GetInstance.GetGameObject(prefabName);
            BaseScene.SetEffectRunnningScene(effect);
            return effect;
        }

        public GameObject FantasticClearEffect(MyMonoBehaviour.Callback callback) {
            return CreateClearEffect("Prefab/Stage/Common/Particle/Fantastic", callback);
        }

        public GameObject GreatClearEffect(MyMonoBehaviour.Callback callback) {
            return CreateClearEffect("Prefab/Stage/Common/Particle/Great_02", callback);
        }

        /// <summary>
        /// Starts every PartsAnimator under the effect. If the prefab has an Effect, its callback
        /// fires the caller's callback; if not, the callback runs after a fixed 3 seconds.
        /// </summary>
        private GameObject CreateClearEffect(string path, MyMonoBehaviour.Callback callback)
        {
            var effect = CreatePrefab(path, false);
            if (effect == null) {
                return null;
            }
            BaseScene.SetEffectRunnningScene(effect);

            // 動かすのはこちら
            var animator = GetComponentsInChildren<PartsAnimator>(effect, false);
            foreach (var anim in animator) {
                anim.RunStartAnimation(null, true);
            }

            var ef = GetComponent<Effect>(effect, false);
            if (ef == null) {
                DelayAndRun(3, callback, false);
            } else {
                ef.SetCallback(callback);
            }

            return effect;
        }

        /// <summary>
        /// Ratings are checked in order perfect, excellent, great, and the first match wins. An
        /// empty string tells DeliveryCompleteEffect to show nothing.
        /// </summary>
        private string GetCompleteEffectName(CustomerVO customerVO, CookingRecordVO recordVO) {
            if (customerVO.IsPerfect()) {
                return EFFECT_PERFECT;
            }
            if (customerVO.IsExelent()) {
                return EFFECT_EXELENT;
            }
            if (customerVO.IsGreat()) {
                return EFFECT_GREAT;
            }
            return string.Empty;
        }

        /// <summary>
        /// Shows the cost as an absolute value, so a cost of -30 displays as 30. The object is not
        /// pooled.
        /// </summary>
        public void CostEffect(Vector2 position, int cost) {
            var effect = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/Cost");
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.position = new Vector3(position.x, position.y, effect.transform.position.z);
            effect.SetActive(true);

            var text = effect.GetComponentInChildren<Text>();
            Utils.SetText(text, Mathf.Abs(cost));
        }

        public void DeliveryEffect(Vector3 position) {
            var effect = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/Delivery");
            if (effect == null) {
                return;
            }
            BaseScene.SetEffectRunnningScene(effect);

            effect.transform.position = position;
        }

        /// <summary>
        /// Spawns coins at the touch point with z 0 and homes them to headerPos over 0.5 s. A
        /// second coin effect then appears at the header, and finished is called. Without a
        /// HomingEffect the object is destroyed and finished is not called.
        /// </summary>
        public void MoneyEffect(Vector3 headerPos, Vector2 touchPos, Callback finished) {
            var effect = AssetBundlesStorehouse.GetInstance.GetGameObject(EFFECT_GET_MONEY);
            if (effect == null) {
                return;
            }

            effect.transform.position = new Vector3(touchPos.x, touchPos.y, 0);
            var homing = effect.GetComponent<HomingEffect>();
            if (homing == null) {
                GameObject.Destroy(effect);
                return;
            }
            homing.SetGoalPosition(headerPos);
            homing.SetAnimationTime(0.5f);
            homing.Play();

            bool result = DelayAndRun(0.5f, () => {
                var effect2 = AssetBundlesStorehouse.GetInstance.GetGameObject(EFFECT_GET_MONEY_2);
                if (effect2 == null) {
                    return;
                }
                effect2.transform.position = headerPos;
                SafePerform(finished);
            }, true);

            // When DelayAndRun reports false, the delayed step will not run, so finished is called
            // here to keep the caller's flow moving.
            if (!result) {
                SafePerform(finished);
            }
        }

        public void StageFinish(MyMonoBehaviour.Callback finished) {
            PlayEffectAndSetCallback(EFFECT_STAGE_FINISH, finished);
        }

        public void StageClear(MyMonoBehaviour.Callback finished) {
            PlayEffectAndSetCallback(EFFECT_STAGE_CLEAR, finished);
        }

        public void StageFailed(MyMonoBehaviour.Callback finished) {
            PlayEffectAndSetCallback(EFFECT_STAGE_FAILED, finished);
        }

        public void StageTimeUp(MyMonoBehaviour.Callback finished) {
            PlayEffectAndSetCallback(EFFECT_STAGE_TIMEUP, finished);
        }

        /// <summary>
        /// Shared path for the four stage-end effects. finished is handed to the effect's
        /// AnimationManager, or called at once if the effect fails to load or has no
        /// AnimationManager.
        /// </summary>
        private void PlayEffectAndSetCallback(string effectName, MyMonoBehaviour.Callback finished) {
            var effect = AssetBundlesStorehouse.GetInstance.GetGameObject(effectName);
            if (effect == null) {
                SafePerform(finished);
                return;
            }
            AnimationManager am = effect.GetComponent<AnimationManager>();
            if (am == null) {
                GameObject.Destroy(effect);
                SafePerform(finished);
                return;
            }
            am.SetOnFinished(finished);
        }
    }
}
