/*
 * Static helpers for a Unity game that wrap common engine calls with null checks. They cover
 * logging stubs, 2D distance, animation control, component lookup, activation, button listeners,
 * colour and alpha, sorting layers and orders, Android storage paths and API level, child removal,
 * social posting and flattening sprites into one texture. Most methods return early or return null
 * when handed a null object. Many hierarchy methods go through the null-safe
 * GetComponentsInChildren wrappers further down, so a null target yields null rather than an
 * exception. The class holds no state apart from the private TextureInfo struct that CreateTexture
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

namespace Core
{
    public static class UnityUtils
    {
        /// <summary>
        /// Parameterless callback that SetButtonListener and AddButtonListener wrap into a button's
        /// onClick event.
        /// </summary>
        public delegate void Callback();

        /// <summary>
        /// Conditional on OUTPUT_LOGS, so calls to it are dropped at the call site unless that
        /// symbol is defined there, and its argument expressions are not evaluated either.
        /// </summary>
        [Conditional("OUTPUT_LOGS")]
        public static void DebugAssert(bool flg, string message)
        {
            if (flg == false)
            {
            }
        }

        [Conditional("OUTPUT_LOGS")]
        public static void DebugAssert(string message)
        {
        }

        [Conditional("OUTPUT_LOGS")]
        public static void DebugAssert(string format, params object[] args)
        {
        }

        [Conditional("OUTPUT_LOGS")]
        public static void DebugLog(string message)
        {
        }

        [Conditional("OUTPUT_LOGS")]
        public static void DebugLog(string message, params object[] args)
        {
        }

        [Conditional("OUTPUT_LOGS")]
        public static void DebugLog(int message)
        {
        }

        /// <summary>
        /// Conditional on USE_DEBUG_TOOLS: with the symbol defined the call always throws, and
        /// without it the call vanishes and execution simply continues.
        /// </summary>
        [Conditional("USE_DEBUG_TOOLS")]
        public static void DebugException(string message)
        {
            throw new Exception(message);
        }

        /// <summary>
        /// Any reachability other than NotReachable, carrier data or local area network, counts as
        /// online; this reports the kind of route available, not whether a server answers.
        /// </summary>
        public static bool IsOnline()
        {
            NetworkReachability reachability = Application.internetReachability;
            return (reachability != NetworkReachability.NotReachable);
        }

        /// <summary>
        /// Euclidean distance in the plane; for example (0,0) to (3,4) gives sqrt(9 + 16) = 5.
        /// </summary>
        public static float Distance2D(float ax, float ay, float bx, float by)
        {
            return Mathf.Sqrt(Mathf.Pow((bx - ax), 2) + Mathf.Pow((by - ay), 2));
        }

        public static float Distance2D(Vector2 a, Vector2 b)
        {
            return Distance2D(a.x, a.y, b.x, b.y);
        }

        /// <summary>
        /// Only x and y are used, so z is ignored: (0,0,0) and (3,4,100) are 5 apart.
        /// </summary>
        public static float Distance2D(Vector3 a, Vector3 b)
        {
            return Distance2D(a.x, a.y, b.x, b.y);
        }

        /// <summary>
        /// ゲームオブジェクトに設定されているアニメーションを全て停止する。
        /// </summary>
        /// <param name="go">Go.</param>
        public static void StopAnimations(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            // GetComponentsInChildren includes go itself but skips inactive objects by default, so
            // animators and particle systems on inactive children are not stopped.
            Animator[] animators = go.GetComponentsInChildren<Animator>();
            ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>();

            foreach (Animator anim in animators)
            {
                anim.Stop();
            }

            foreach (ParticleSystem particle in particleSystems)
            {
                particle.Stop();
            }
        }

        public static void PlayAnimation(Animator animator, int frame)
        {
            // Requires at least one clip playing on layer 0, since armInfo[0] is read without a
            // length check.
            var armInfo = animator.GetCurrentAnimatorClipInfo(0);
            var clip = armInfo[0].clip;
            var time = frame / clip.frameRate;  // 進めたい時間をフレームから算出

            // 現在のステート名から、今のステートハッシュ値を取得
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            var stateHash = stateInfo.shortNameHash;

            // Play takes normalized time, so seconds are divided by the clip length; for example
            // frame 30 at 60 fps is 0.5 s, and on a 2 s clip that is 0.25.
            animator.Play(stateHash, 0, time / clip.length);  // アニメを進める
        }

        /// <summary>
        /// 取得
        /// </summary>
        public static T GetComponent<T>(GameObject target) where T : class
        {
            // For a GameObject, Unity's overloaded == also treats a destroyed object as null, so a
            // destroyed target returns null here instead of throwing.
            if (target == null)
            {
                return null;
            }

            return target.GetComponent<T>();
        }

        /// <summary>
        /// Like GetComponent, and with isAssert a missing component (on an existing object) is
        /// written to the log.
        /// </summary>
        public static T GetComponent<T>(GameObject target, bool isAssert) where T : class
        {
            T component = GetComponent<T>(target);
            // The log fires only when the object exists but lacks the component; a null target
            // returns null silently.
            if (component == null && isAssert && target != null)
            {
                UnityEngine.Debug.Log("Assert: " + target.name + " has no " + typeof(T).Name);
            }
            return component;
        }

        public static T GetComponent<T>(MonoBehaviour target) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponent<T>();
        }

        /// <summary>
        /// These wrappers return null, not an empty array, for a null target, so callers such as
        /// SetColorImages check for null before looping.
        /// </summary>
        public static T[] GetComponents<T>(GameObject target) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponents<T>();
        }

        public static T[] GetComponents<T>(MonoBehaviour target) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponents<T>();
        }

        /// <summary>
        /// includeInactive is passed straight through; the search covers the target itself and all
        /// its descendants.
        /// </summary>
        public static T GetComponentInChildren<T>(GameObject target, bool includeInactive = false) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponentInChildren<T>(includeInactive);
        }

        public static T GetComponentInChildren<T>(MonoBehaviour target, bool includeInactive = false) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponentInChildren<T>(includeInactive);
        }

        public static T[] GetComponentsInChildren<T>(GameObject target, bool includeInactive = false) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponentsInChildren<T>(includeInactive);
        }

        public static T[] GetComponentsInChildren<T>(MonoBehaviour target, bool includeInactive = false) where T : class
        {
            if (target == null)
            {
                return null;
            }

            return target.GetComponentsInChildren<T>(includeInactive);
        }

        public static void SetActive(GameObject go, bool value)
        {
            if (go == null)
            {
                return;
            }

            go.SetActive(value);
        }

        /// <summary>
        /// This toggles only the Image component's enabled flag; the GameObject and its other
        /// components stay active.
        /// </summary>
        public static void SetActive(Image image, bool value)
        {
            if (image == null)
            {
                return;
            }

            image.enabled = value;
        }

        /// <summary>
        /// 親に子をセットする。
        /// </summary>
        /// <param name="parent">GameObject</param>
        public static void SetParent(GameObject parent, GameObject child, bool worldPositionStays = false)
        {
            // All three overloads end in Transform.SetParent; worldPositionStays defaults to
            // false, so the child keeps its local position, rotation and scale under the new
            // parent.
            if (parent != null && child != null)
            {
                SetParent(parent.transform, child.transform, worldPositionStays);
            }
        }

        /// <param name="parent">Transform</param>
        public static void SetParent(Transform parent, GameObject child, bool worldPositionStays = false)
        {
            if (parent != null && child != null)
            {
                SetParent(parent, child.transform, worldPositionStays);
            }
        }

        /// <param name="parent">Transform</param>
        /// <param name="child">Transform</param>
        public static void SetParent(Transform parent, Transform child, bool worldPositionStays = false)
        {
            if (parent != null && child != null)
            {
                child.SetParent(parent, worldPositionStays);
            }
        }

        /// <summary>
        /// Replaces every existing onClick listener, including ones set in the inspector, with a
        /// single one that calls callback.
        /// </summary>
        public static void SetButtonListener(Button button, Callback callback)
        {
            if (button == null)
            {
                return;
            }
            if (callback == null)
            {
                return;
            }
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { callback(); });
        }

        /// <summary>
        /// Appends without removing anything, so calling this twice with the same callback makes
        /// one click invoke it twice. The wrapping lambda is not kept, so it can later be removed
        /// only with RemoveAllListeners.
        /// </summary>
        public static void AddButtonListener(Button button, Callback callback)
        {
            if (button == null)
            {
                return;
            }
            if (callback == null)
            {
                return;
            }
            button.onClick.AddListener(() => { callback(); });
        }

        /// <summary>
        /// Returns true as soon as any element is null, and false for an empty list. Because T is
        /// constrained only to class, the comparison is a plain reference check rather than Unity's
        /// destroyed-object check.
        /// </summary>
        public static bool IsNull<T>(params T[] targets) where T : class
        {
            foreach (T target in targets)
            {
                if (target == null)
                {
                    return true;
                }
            }

            return false;
        }

        public static void SetInteractable(Button button, bool interactable)
        {
            if (button == null)
            {
                return;
            }

            button.interactable = interactable;
        }

        public static void SetInteractable(Dropdown target, bool interactable)
        {
            if (target == null)
            {
                return;
            }

            target.interactable = interactable;
        }

        /// <summary>
        /// Object.Destroy takes effect at the end of the frame, but the list is cleared at once, so
        /// the caller's list is empty even while the objects still exist this frame.
        /// </summary>
        public static void DestroyAll(List<GameObject> list)
        {
            if (list == null)
            {
                return;
            }

            foreach (GameObject go in list)
            {
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }

            list.Clear();
        }

        /// <summary>
        /// Applies the colour first to the SpriteRenderers and then to the Images in the hierarchy;
        /// both sets are searched on the target and its active descendants.
        /// </summary>
        public static void SetColors(GameObject target, Color color)
        {
            SetColorSpriteRenderers(target, color);
            SetColorImages(target, color);
        }

        public static void SetAlphas(GameObject target, float alpha)
        {
            SetAlphaSpriteRenderers(target, alpha);
            SetAlphaImages(target, alpha);
        }

        /// <summary>
        /// Declared as an extension method, so it can also be called as
        /// go.SetColorSpriteRenderers(color). The whole colour, alpha included, is overwritten.
        /// </summary>
        public static void SetColorSpriteRenderers(this GameObject target, Color color)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] spriteRenderers = target.GetComponentsInChildren<SpriteRenderer>();
            if (spriteRenderers == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                // スプライトのみ更新。それ以外は更新しない。
                spriteRenderer.color = color;
            }
        }

        /// <summary>
        /// Keeps each renderer's RGB and replaces only alpha; unlike SetAlpha, the value is not
        /// clamped here.
        /// </summary>
        public static void SetAlphaSpriteRenderers(GameObject target, float alpha)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] spriteRenderers = target.GetComponentsInChildren<SpriteRenderer>();
            if (spriteRenderers == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                // スプライトのみ更新。それ以外は更新しない。
                Color color = spriteRenderer.color;
                color.a = alpha;
                spriteRenderer.color = color;
            }
        }

        /// <summary>
        /// Alpha is clamped to 0..1, so 1.5 becomes 1.0 and -0.2 becomes 0.0, while RGB is kept.
        /// </summary>
        public static void SetAlpha(SpriteRenderer spriteRenderer, float value)
        {
            if (spriteRenderer == null)
            {
                return;
            }

            Color color = spriteRenderer.color;
            color.a = Mathf.Clamp(value, 0.0f, 1.0f);
            spriteRenderer.color = color;
        }

        /// <summary>
        /// Each element goes through SetAlpha, so null entries are skipped and values are clamped.
        /// </summary>
        public static void SetAlphas(SpriteRenderer[] spriteRenderers, float value)
        {
            if (spriteRenderers == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                SetAlpha(spriteRenderer, value);
            }
        }

        public static void SetAlphas(List<SpriteRenderer> spriteRenderers, float value)
        {
            if (spriteRenderers == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                SetAlpha(spriteRenderer, value);
            }
        }

        /// <summary>
        /// A null target needs no separate check: the wrapper then returns null, and the method
        /// returns at the next step.
        /// </summary>
        public static void SetColorImages(GameObject target, Color color)
        {
            Image[] images = GetComponentsInChildren<Image>(target);
            if (images == null)
            {
                return;
            }

            foreach (Image image in images)
            {
                // スプライトのみ更新。それ以外は更新しない。
                image.color = color;
            }
        }

        /// <summary>
        /// Same rule as SetAlphaSpriteRenderers, applied to UI Images: RGB is kept and alpha is
        /// replaced without clamping.
        /// </summary>
        public static void SetAlphaImages(GameObject target, float alpha)
        {
            if (target == null)
            {
                return;
            }

            Image[] images = GetComponentsInChildren<Image>(target);
            if (images == null)
            {
                return;
            }

            foreach (Image image in images)
            {
                // スプライトのみ更新。それ以外は更新しない。
                Color color = image.color;
                color.a = alpha;
                image.color = color;
            }
        }

        public static void SetSprite(Image target, Sprite sprite)
        {
            if (target == null)
            {
                return;
            }

            target.sprite = sprite;
        }

        /// <summary>
        /// Copies the sprite from one Image to another; a null source Image clears the target's
        /// sprite.
        /// </summary>
        public static void SetSprite(Image target, Image sprite)
        {
            if (sprite == null)
            {
                SetSprite(target, (Sprite)null);
                return;
            }

            SetSprite(target, sprite.sprite);
        }

        /// <summary>
        /// Assigns the same sortingOrder to every SpriteRenderer in the hierarchy rather than
        /// offsetting it, so all of them end up tied at that order.
        /// </summary>
        public static void AddSortingOrderSpriteRenderer(GameObject target, int sortingOrder)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(target);
            if (spriteRenderers == null)
            {
                return;
            }

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer == null)
                {
                    continue;
                }

                spriteRenderer.sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// Copies sprite, colour, material, sorting layer and order from original onto renderer and
        /// returns renderer. If either one is null, nothing is copied and renderer is returned as
        /// given, which may be null.
        /// </summary>
        public static SpriteRenderer CloneSpriteRenderer(this SpriteRenderer original, SpriteRenderer renderer)
        {
            if (original == null || renderer == null)
            {
                return renderer;
            }

            renderer.sprite = original.sprite;
            renderer.color = original.color;
            renderer.material = original.material;
            renderer.sortingLayerName = original.sortingLayerName;
            renderer.sortingOrder = original.sortingOrder;
            return renderer;
        }

        /// <summary>
        /// Acts only on go itself: a Renderer takes precedence, and a Canvas is changed only when
        /// there is no Renderer. The Renderer lookup is null-safe, but the Canvas lookup calls go
        /// directly.
        /// </summary>
        public static void ChangeOrderInLayer(this GameObject go, int layer)
        {
            Renderer renderer = GetComponent<Renderer>(go);
            if (renderer != null)
            {
                renderer.sortingOrder = layer;
            }
            else
            {
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingOrder = layer;
                }
            }
        }

        /// <summary>
        /// Every Renderer and every Canvas in the active hierarchy gets the same absolute order, so
        /// any relative order among them is lost; AddOrderInLayers keeps it instead.
        /// </summary>
        public static void ChangeOrderInLayers(this GameObject go, int layer)
        {
            if (go == null)
            {
                return;
            }

            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                if (r != null)
                {
                    r.sortingOrder = layer;
                }
            }

            Canvas[] canvases = go.GetComponentsInChildren<Canvas>();
            foreach (Canvas r in canvases)
            {
                if (r != null)
                {
                    r.sortingOrder = layer;
                }
            }
        }

        /// <summary>
        /// Shifts each order by the same amount so relative ordering survives; for example orders 3
        /// and 5 with layer 10 become 13 and 15.
        /// </summary>
        public static void AddOrderInLayers(GameObject go, int layer)
        {
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                if (r != null)
                {
                    r.sortingOrder = r.sortingOrder + layer;
                }
            }

            Canvas[] canvases = go.GetComponentsInChildren<Canvas>();
            foreach (Canvas r in canvases)
            {
                if (r != null)
                {
                    r.sortingOrder = r.sortingOrder + layer;
                }
            }
        }

        /// <summary>
        /// Same offset rule as the GameObject overload, searching from the MonoBehaviour's
        /// GameObject.
        /// </summary>
        public static void AddOrderInLayers(MonoBehaviour target, int layer)
        {
            Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                if (r != null)
                {
                    r.sortingOrder = r.sortingOrder + layer;
                }
            }

            Canvas[] canvases = target.GetComponentsInChildren<Canvas>();
            foreach (Canvas r in canvases)
            {
                if (r != null)
                {
                    r.sortingOrder = r.sortingOrder + layer;
                }
            }
        }

        /// <summary>
        /// Reads from go itself only, with the same Renderer-before-Canvas precedence as
        /// ChangeOrderInLayer.
        /// </summary>
        public static int GetOrderInLayer(this GameObject go)
        {
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer != null)
            {
                return renderer.sortingOrder;
            }
            else
            {
                Canvas canvas = go.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas.sortingOrder;
                }
            }

            // 表示順番は 0 以上で存在するため、-1 で Renderer、Canvas が無かった場合に返す
            return -1;
        }

        /// <summary>
        /// Sets the layer name on the object itself only; the Canvas is used only when no Renderer
        /// exists.
        /// </summary>
        public static void ChangeSortingLayer(GameObject target, string sortName)
        {
            if (target == null)
            {
                return;
            }

            Renderer renderer = target.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.sortingLayerName = sortName;
            }
            else
            {
                Canvas canvas = target.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingLayerName = sortName;
                }
            }
        }

        /// <summary>
        /// The Renderer lookup goes through the null-safe MonoBehaviour wrapper, and the Canvas is
        /// used only when no Renderer is found.
        /// </summary>
        public static void ChangeSortingLayer(MonoBehaviour target, string sortName)
        {
            if (target == null)
            {
                return;
            }

            Renderer renderer = GetComponent<Renderer>(target);
            if (renderer != null)
            {
                renderer.sortingLayerName = sortName;
            }
            else
            {
                Canvas canvas = target.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.sortingLayerName = sortName;
                }
            }
        }

        /// <summary>
        /// Only SpriteRenderers and Canvases are renamed, so other Renderer types in the hierarchy
        /// keep their sorting layer.
        /// </summary>
        public static void ChangeSortingLayers(this GameObject target, string sortName, bool includeInactive = false)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(target, includeInactive);
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingLayerName = sortName;
            }

            Canvas[] canvases = target.GetComponentsInChildren<Canvas>(includeInactive);
            foreach (Canvas canvas in canvases)
            {
                canvas.sortingLayerName = sortName;
            }
        }

        /// <summary>
        /// Orders are consecutive in hierarchy search order, and the index restarts for canvases.
        /// For example, with layer 5, three sprites get 5, 6, 7 and two canvases get 5, 6, so the
        /// first canvas shares an order with the first sprite.
        /// </summary>
        public static void ChangeSortingAndOrderInLayers(GameObject target, string sortName, int layer)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] renderers = target.GetComponentsInChildren<SpriteRenderer>();
            int index = 0;
            foreach (SpriteRenderer renderer in renderers)
            {
                renderer.sortingLayerName = sortName;
                renderer.sortingOrder = (layer + index);
                ++index;
            }

            index = 0;
            Canvas[] canvases = target.GetComponentsInChildren<Canvas>();
            foreach (Canvas canvas in canvases)
            {
                canvas.sortingLayerName = sortName;
                canvas.sortingOrder = (layer + index);
                ++index;
            }
        }

        /// <summary>
        /// Unlike ChangeOrderInLayer, both a SpriteRenderer and a Canvas on the same object are set
        /// when both exist.
        /// </summary>
        public static void ChangeSortingOrder(GameObject target, int order)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                renderer.sortingOrder = order;
            }

            Canvas canvas = target.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = order;
            }
        }

        /// <summary>
        /// Offsets the order on the object itself only, applying the same amount to its
        /// SpriteRenderer and to its Canvas if present.
        /// </summary>
        public static void AddSortingOrder(GameObject target, int order)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer renderer = target.GetComponent<SpriteRenderer>();
            if (renderer != null)
            {
                renderer.sortingOrder += order;
            }

            Canvas canvas = target.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder += order;
            }
        }

        /// <summary>
        /// Relative offset across the hierarchy; with includeInactive true, inactive children are
        /// shifted too.
        /// </summary>
        public static void AddSortingOrders(GameObject target, int order, bool includeInactive = false)
        {
            if (target == null)
            {
                return;
            }

            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(target, includeInactive);
            foreach (SpriteRenderer renderer in renderers)
            {
                if (renderer != null)
                {
                    renderer.sortingOrder += order;
                }
            }

            Canvas[] canvases = target.GetComponentsInChildren<Canvas>(includeInactive);
            foreach (Canvas canvas in canvases)
            {
                if (canvas != null)
                {
                    canvas.sortingOrder += order;
                }
            }
        }

        public static void SetSortingOrderAndSortingLayerName(SpriteRenderer target, string sortingLayerName, int sortingOrder)
        {
            if (target == null)
            {
                return;
            }

            target.sortingLayerName = sortingLayerName;
            target.sortingOrder = sortingOrder;
        }

        public static void SetSortingOrder(SpriteRenderer target, int value)
        {
            if (target == null)
            {
                return;
            }

            target.sortingOrder = value;
        }

        /// <summary>
        /// The layer name is assigned but the order is added, so sortingOrder 4 with 3 becomes 7 on
        /// the new layer.
        /// </summary>
        public static void AddSortingOrderAndSortingLayerName(SpriteRenderer target, string sortingLayerName, int sortingOrder)
        {
            if (target == null)
            {
                return;
            }

            target.sortingLayerName = sortingLayerName;
            target.sortingOrder += sortingOrder;
        }

        public static void AddSortingOrder(SpriteRenderer target, int value)
        {
            if (target == null)
            {
                return;
            }

            target.sortingOrder += value;
        }

        /// <summary>
        /// Gives non-null renderers consecutive orders and returns how many were set; value +
        /// returned count is the next free order. For example value 10 with three renderers gives
        /// 10, 11, 12 and returns 3. A null target returns 0.
        /// </summary>
        public static int SetSortingOrderSpriteRenderers(GameObject target, int value)
        {
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(target);
            if (spriteRenderers == null)
            {
                return 0;
            }

            int index = 0;
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer == null)
                {
                    continue;
                }

                spriteRenderer.sortingOrder = value + index;
                ++index;
            }

            return index;
        }

        /// <summary>
        /// Same numbering as SetSortingOrderSpriteRenderers, with the sorting layer name also set
        /// on each counted renderer.
        /// </summary>
        public static int SetSortingOrderAndSortingLayerNameSpriteRenderers(GameObject target, string sortingLayerName, int sortingOrder)
        {
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(target);
            if (spriteRenderers == null)
            {
                return 0;
            }

            int num = 0;
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer == null)
                {
                    continue;
                }

                spriteRenderer.sortingLayerName = sortingLayerName;
                spriteRenderer.sortingOrder = sortingOrder + num;
                ++num;
            }

            return num;
        }

        /// <summary>
        /// Returns the app's internal files directory, and throws when no path can be obtained.
        /// </summary>
        public static string GetPersistentDataPath()
        {
            string path = string.Empty;
            // GetApiLevel returns -1 when the Build.VERSION class cannot be found, which sends
            // this to Application.persistentDataPath.
            if (GetApiLevel() >= 19)
            {
                // On API 19 or higher, the path is read through JNI from the current activity's
                // getFilesDir().getCanonicalPath(); the using blocks release each Java reference
                // as soon as it has been used.
                using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getFilesDir", new object[0]))
                        {
                            path = androidJavaObject2.Call<string>("getCanonicalPath", new object[0]);
                        }
                    }
                }
            }
            else
            {
                path = Application.persistentDataPath;
            }

            // Throwing here ensures callers never build file paths on an empty root.
            if (string.IsNullOrEmpty(path))
            {
                throw new Exception("PersistentDataPath is empty!!");
            }

            return path;
        }

        public static int GetApiLevel()
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("android.os.Build$VERSION");
            // A zero raw class pointer is the lookup failure this checks for, giving the -1
            // sentinel that GetPersistentDataPath relies on.
            if (androidJavaClass.GetRawClass() == IntPtr.Zero)
            {
                return -1;
            }
            return androidJavaClass.GetStatic<int>("SDK_INT");
        }

        public static void RemoveAllChildren(GameObject go)
        {
            if (go == null)
            {
                return;
            }

            RemoveAllChildren(go.transform);
        }

        /// <summary>
        /// Enumerating a Transform yields only its direct children; each one's descendants go with
        /// it. Destroy is deferred to the end of the frame, so the children are still enumerable
        /// while the loop runs.
        /// </summary>
        public static void RemoveAllChildren(this Transform transform)
        {
            if (transform == null)
            {
                return;
            }

            foreach (Transform child in transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Wraps the single object in a one-element array, so a null exclusion simply excludes
        /// nothing.
        /// </summary>
        public static void RemoveAllChildrenSetExclusion(this Transform transform, GameObject exclusionGameObject)
        {
            RemoveAllChildrenSetExclusions(transform, new GameObject[] { exclusionGameObject });
        }

        public static void RemoveAllChildrenSetExclusions(Transform transform, GameObject[] exclusionGameObjects)
        {
            if (transform == null)
            {
                return;
            }

            // Each direct child is compared by reference against the exclusion list, and null
            // entries are skipped. A null list means every child is destroyed.
            foreach (Transform child in transform)
            {
                if (exclusionGameObjects != null)
                {
                    bool exclusion = false;
                    foreach (GameObject go in exclusionGameObjects)
                    {
                        if (go == null)
                        {
                            continue;
                        }

                        if (go == child.gameObject)
                        {
                            exclusion = true;
                            break;
                        }
                    }

                    if (exclusion)
                    {
                        continue;
                    }
                }

                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Line posts carry only the file, with empty text and URL; all three helpers forward to
        /// the same SocialShare Post call and differ only in ShareType.
        /// </summary>
        public static void PostLine(string filepath, Action<Core.SocialShare.ErrorType> callback)
        {
            Core.SocialShare.GetInstance.Post(string.Empty, string.Empty, filepath, Core.SocialShare.ShareType.Line, callback);
        }

        public static void PostFacebook(string text, string url, string filepath, Action<Core.SocialShare.ErrorType> callback)
        {
            Core.SocialShare.GetInstance.Post(text, url, filepath, Core.SocialShare.ShareType.Facebook, callback);
        }

        public static void PostTwitter(string text, string url, string filepath, Action<Core.SocialShare.ErrorType> callback)
        {
            Core.SocialShare.GetInstance.Post(text, url, filepath, Core.SocialShare.ShareType.Twitter, callback);
        }

        /// <summary>
        /// Unlike GetApiLevel, this has no check for a missing class and reads SDK_INT directly.
        /// </summary>
        public static int GetAndroidApiLevel()
        {
            var clazz = new AndroidJavaClass("android.os.Build$VERSION");
            return clazz.GetStatic<int>("SDK_INT");
        }

        /// <summary>
        /// One source sprite to paint: its texture and size, the world position used for placement,
        /// and the sorting order used to decide paint order.
        /// </summary>
        private struct TextureInfo
        {
            public int sortingOrder;
            public Texture2D texture;
            public Vector3 position;
            public int width;
            public int height;
        }

        /// <summary>
        /// Flattens the sprites of all active SpriteRenderers and Images in go's hierarchy into one
        /// RGB texture. Sprites with no sprite set are skipped.
        /// </summary>
        public static Texture2D CreateTexture(GameObject go)
        {
            List<Image> images = new List<Image>(go.GetComponentsInChildren<Image>());
            List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>(go.GetComponentsInChildren<SpriteRenderer>());
            List<TextureInfo> textureInfos = new List<TextureInfo>();
            // The canvas is as wide as the widest texture and as tall as the tallest, not the
            // union of their placed extents.
            int totalWidth = 0;
            int totalHeight = 0;

            // space is reused on every pass; since TextureInfo is a struct, each Add stores a
            // separate copy.
            TextureInfo space;
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                if (spriteRenderer.sprite == null)
                {
                    continue;
                }

                space.sortingOrder = spriteRenderer.sortingOrder;
                space.texture = spriteRenderer.sprite.texture;
                space.position = spriteRenderer.transform.position;
                space.width = space.texture.width;
                space.height = space.texture.height;

                if (space.width > totalWidth)
                {
                    totalWidth = space.width;
                }
                if (space.height > totalHeight)
                {
                    totalHeight = space.height;
                }

                textureInfos.Add(space);
            }

            foreach (Image image in images)
            {
                if (image.sprite == null)
                {
                    continue;
                }

                // Images take their order from their Canvas, so every Image under the same canvas
                // shares one order value.
                space.sortingOrder = image.canvas.sortingOrder;
                space.texture = image.sprite.texture;
                space.position = image.transform.position;
                space.width = space.texture.width;
                space.height = space.texture.height;

                if (space.width > totalWidth)
                {
                    totalWidth = space.width;
                }
                if (space.height > totalHeight)
                {
                    totalHeight = space.height;
                }

                textureInfos.Add(space);
            }

            // Ascending order, so textures with higher sorting orders are painted later and
            // overwrite lower ones; pixels are replaced, not blended.
            textureInfos.Sort((TextureInfo a, TextureInfo b) => { return (a.sortingOrder - b.sortingOrder); });

            // RGB24 has no alpha channel, so transparency in the sources is lost. Canvas pixels
            // that no texture covers keep the default Color value.
            Texture2D result = new Texture2D(totalWidth, totalHeight, TextureFormat.RGB24, false);
            Color[] pixels = new Color[totalWidth * totalHeight];

            // Placement treats world units as pixels, centred on the canvas middle, and truncates
            // positions to int.
            int halfWidth = totalWidth / 2;
            int halfHeight = totalHeight / 2;

            foreach (TextureInfo sorting in textureInfos)
            {
                int textureHalfWidth = sorting.width / 2;
                int textureHalfHeight = sorting.height / 2;

                // Example: canvas 200x100 and a 50x50 texture at (10, -5) gives left = 100 + 10 -
                // 25 = 85 and bottom = 50 - 5 - 25 = 20.
                int left = halfWidth + (int)sorting.position.x - textureHalfWidth;
                int bottom = halfHeight + (int)sorting.position.y - textureHalfHeight;

                for (int i = 0; i < sorting.width; ++i)
                {
                    for (int p = 0; p < sorting.height; ++p)
                    {
                        // Row-major with the origin at the bottom left, matching SetPixels. Each
                        // placed texture must lie fully inside the canvas, or the index falls
                        // outside pixels.
                        int index = (left + i) + (totalWidth * (bottom + p));
                        UnityEngine.Debug.Log("index => " + index);
                        // GetPixel reads the whole source texture, not just the sprite's rect, and
                        // requires the texture to be readable.
                        pixels[index] = sorting.texture.GetPixel(i, p);
                    }
                }
            }

            // Apply uploads the pixel data to the GPU; without it the returned texture would not
            // show the painted pixels.
            result.SetPixels(0, 0, totalWidth, totalHeight, pixels);
            result.Apply();

            return result;
        }
    }
}
