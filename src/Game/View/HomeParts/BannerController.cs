/*
 * Runs a carousel of web-image banners using three reusable BannerItem slots (previous, current,
 * next) under one parent RectTransform. Call SetBannerMastersVO, then SetBannerButtons to fill the
 * slots and indicator dots, then Open to attach a TouchListener. That listener only records taps
 * for a single banner; for several banners it handles swipes and starts a four-second auto-slide
 * coroutine. A drag moves the parent, and on release SlideBanner either tweens it back or
 * completes the slide with iTween. A completed slide rotates the slot roles, reassigns neighbor
 * images with wrap-around, and moves the slot that left one side over to the other. Touches that
 * move less than 10 units count as taps and reach the caller's click callbacks.
 */
using System.Collections;
using System.Linq;
using System;
using Core;
using Game.Assets;
using Game.VO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class BannerController : Game.Common.MyMonoBehaviour, IPointerUpHandler, IPointerDownHandler
	{
		private enum Direction
		{
			right = 1,
			left = -1
		}

		/// <summary>
		/// One banner step; drags are capped at this width and a completed slide moves the parent
		/// by it.
		/// </summary>
		private const float m_bannerWidth = 184f;

		/// <summary>
		/// Awake fills this as current, next, previous, so SetBannerImages gives banner 0 to
		/// current, banner 1 to next and banner 2 to previous.
		/// </summary>
		private BannerItem[] m_bannerList = new BannerItem[3];

		[SerializeField] private RectMask2D m_rectMask2D;
		[SerializeField] private RectTransform m_bannerParent;
		[SerializeField] private BannerItem m_preBanner;
		[SerializeField] private BannerItem m_currentBanner;
		[SerializeField] private BannerItem m_nextBanner;
		[SerializeField] private GameObject m_bannerCounter;
		[SerializeField] private GameObject m_count;

		[SerializeField] private Sprite m_bannerSelectImage;
		[SerializeField] private Sprite m_bannerNotSelectImage;

		/// <summary>
		/// One indicator dot per banner, indexed by a slot's image number.
		/// </summary>
		private GameObject[] m_bannerCounterList;

		private Action<BannerMasterVO> m_onClickBanner;
		private Action<string, Game.Common.MyMonoBehaviour.Callback, Game.Common.MyMonoBehaviour.Callback> m_onClickBannerDirectWebView;

		private BannerMasterVO[] m_bannerMasters;

		private TouchListener m_swipeListener;

		private IEnumerator m_autoSlideIEnumerator;
		private Coroutine m_autoSlideCoroutine;

		private float m_swipeStartPos;
		private float m_swipeEndPos;

		private float m_nowPos;
		private float m_prePos;
		private bool m_isBannerSwiping;
		/// <summary>
		/// True when the running tween completes a slide to a new banner; false when it springs
		/// back to the current one.
		/// </summary>
		private bool m_isBannerSlide;

		/// <summary>
		/// Set when a drag reached a full banner width, so SlideBanner switches at once instead of
		/// tweening.
		/// </summary>
		private bool m_isFullSlide;

		/// <summary>
		/// Parent x at swipe start; a full-width drag snaps the parent to this value plus or minus
		/// m_bannerWidth.
		/// </summary>
		private float m_bannerParentPositionX;

		/// <summary>
		/// AutoSlide checks this before and after each wait, so StopAutoSlide ends the loop.
		/// </summary>
		private bool m_isCoroutineStop;

		public void Awake()
		{
			// Slot references swap roles later, but the same three objects keep the callbacks
			// bound here.
			m_bannerList = new[]
			{
				m_currentBanner,
				m_nextBanner,
				m_preBanner
			};

			foreach (var banner in m_bannerList)
			{
				banner.SetOnClickBanner(OnClickBanner);
				banner.SetOnClickBannerDirectWebView(OnClickBannerDirectWebView);
			}
		}

		public void SetOnclickBanner(Action<BannerMasterVO> callback)
		{
			m_onClickBanner = callback;
		}

		public void SetOnclickBannerDirectWebView(Action<string, Game.Common.MyMonoBehaviour.Callback, Game.Common.MyMonoBehaviour.Callback> callback)
		{
			m_onClickBannerDirectWebView = callback;
		}

		/// <summary>
		/// Disables touch and finishes any pending slide from the drag, and only forwards the click
		/// if the finger moved under 10 units since touch began, so a drag ending on a banner is
		/// not taken as a tap.
		/// </summary>
		private void OnClickBanner(BannerMasterVO banner)
		{
			if (m_swipeListener != null) { m_swipeListener.DisabledTouch(); }
			if (m_bannerMasters.Length != 1) { SlideBanner(); }

			m_isBannerSwiping = false;

			var distance = Math.Abs(m_swipeStartPos - m_nowPos);

			if (distance < 10f)
			{
				SafePerform(m_onClickBanner, banner);
			}
		}

		private void OnClickBannerDirectWebView(string url, Game.Common.MyMonoBehaviour.Callback success, Game.Common.MyMonoBehaviour.Callback error)
		{
			if (m_swipeListener != null)
			{
				m_swipeListener.DisabledTouch();
			}
			if (m_bannerMasters.Length != 1)
			{
				SlideBanner();
			}

			m_isBannerSwiping = false;

			var distance = Math.Abs(m_swipeStartPos - m_nowPos);

			if (distance < 10f)
			{
				SafePerform(m_onClickBannerDirectWebView, url, success, error);
			}
		}

		public void SetBannerMastersVO(BannerMasterVO[] bannerArray)
		{
			m_bannerMasters = bannerArray;
		}

		/// <summary>
		/// Needs SetBannerMastersVO first. With one banner, neighbors are never prepared and no
		/// auto-slide enumerator is made.
		/// </summary>
		public void SetBannerButtons()
		{
			if (m_bannerMasters == null || m_bannerMasters.Length == 0) { return; }

			SetBannerImages(m_bannerList, m_bannerMasters);
			GenerateBannerCounter();
			ReplaceBannerSelectImage(m_currentBanner);
			if (m_bannerMasters.Length > 1)
			{
				ChangeBannerImages();
				m_autoSlideIEnumerator = AutoSlide();
			}
		}

		/// <summary>
		/// Call after SetBannerButtons; the listener is built only once and reused on later calls.
		/// </summary>
		public void Open()
		{
			if (m_bannerMasters == null) { return; }

			if (m_bannerMasters.Length == 1)
			{
				AddTouchListener();
			}
			else
			{
				AddSwipeListener();
				StartAutoSlide();
			}
		}

		/// <summary>
		/// Only the first three banners are placed here; when there are more than one,
		/// ChangeBannerImages then refills the neighbors from the current image number. With 5
		/// banners the slots start at 0, 1 and 2, then the previous slot is reset to 4.
		/// </summary>
		private void SetBannerImages(BannerItem[] bannerList, BannerMasterVO[] bannerMasters)
		{
			if (bannerMasters.Length == 0) { return; }

			for (var i = 0; i < bannerMasters.Length; i++)
			{
				if (i < 3)
				{
					SetBannerIcon(bannerList[i], bannerMasters[i]);
					bannerList[i].SetImageNumber(i);
				}
			}

			if (bannerMasters.Length == 1)
			{
				m_preBanner.gameObject.SetActive(false);
				m_nextBanner.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Fills the neighbors around the current banner with wrap-around. With 4 banners and
		/// current 3 (the last), previous gets 2 and next gets 0. With 2 banners and current 0,
		/// both neighbors get banner 1.
		/// </summary>
		private void ChangeBannerImages()
		{
			var isFirstImage = m_currentBanner.GetImageNumber() == 0;
			var isLastImage = m_currentBanner.GetImageNumber() == (m_bannerMasters.Length - 1);
			var endImageNumber = m_bannerMasters.Length - 1;
			var nextImageNumber = m_currentBanner.GetImageNumber() + 1;
			var preImageNumber = m_currentBanner.GetImageNumber() - 1;

			m_preBanner.GetWWWImage().Invisible();
			m_nextBanner.GetWWWImage().Invisible();

			if (isFirstImage)
			{
				SetBannerIcon(m_preBanner, m_bannerMasters[endImageNumber]);
				m_preBanner.SetImageNumber(endImageNumber);

				SetBannerIcon(m_nextBanner, m_bannerMasters[nextImageNumber]);
				m_nextBanner.SetImageNumber(nextImageNumber);
			}
			else if (isLastImage)
			{
				SetBannerIcon(m_preBanner, m_bannerMasters[preImageNumber]);
				m_preBanner.SetImageNumber(preImageNumber);

				SetBannerIcon(m_nextBanner, m_bannerMasters[0]);
				m_nextBanner.SetImageNumber(0);
			}
			else
			{
				SetBannerIcon(m_preBanner, m_bannerMasters[preImageNumber]);
				m_preBanner.SetImageNumber(preImageNumber);

				SetBannerIcon(m_nextBanner, m_bannerMasters[nextImageNumber]);
				m_nextBanner.SetImageNumber(nextImageNumber);
			}

			ReplaceBannerSelectedImage();

			m_preBanner.GetComponent<Image>().enabled = true;
			m_nextBanner.GetComponent<Image>().enabled = true;
		}

		/// <summary>
		/// Spreads the dots evenly over a 144-unit bar. With 3 banners, dot i is shifted by
		/// 144/4*(i+1): 36, 72 and 108. If the prefab fails to load, the list stays unset.
		/// </summary>
		private void GenerateBannerCounter()
		{
			const float barWidth = 144f;

			var g = GetPrefab("Prefab/HomeUI/BannerCounter");

			if (g == null) { return; }

			m_bannerCounterList = new GameObject[m_bannerMasters.Length];

			for (var i = 0; i < m_bannerMasters.Length; i++)
			{
				var counter = Instantiate(g);
				m_bannerCounterList[i] = counter;
				SetParent(counter, m_bannerCounter, false);
				counter.transform.Translate(new Vector2(barWidth / (m_bannerMasters.Length + 1) * (i + 1), 0));
			}
		}

		/// <summary>
		/// Highlights the current banner's dot and clears both neighbors' dots, using each slot's
		/// image number as the index.
		/// </summary>
		private void ReplaceBannerSelectedImage()
		{
			m_bannerCounterList[m_preBanner.GetImageNumber()].GetComponent<Image>().sprite = m_bannerNotSelectImage;
			m_bannerCounterList[m_currentBanner.GetImageNumber()].GetComponent<Image>().sprite = m_bannerSelectImage;
			m_bannerCounterList[m_nextBanner.GetImageNumber()].GetComponent<Image>().sprite = m_bannerNotSelectImage;
		}

		private void ReplaceBannerSelectImage(BannerItem banner)
		{
			if (banner == null) { return; }
			if (m_bannerCounterList == null) { return; }
			if (m_bannerCounterList.Length > banner.GetImageNumber() + 1) { return; }

			var image = GetComponent<Image>(m_bannerCounterList[banner.GetImageNumber()]);
			SetSprite(image, m_bannerSelectImage);
		}

		private void SetBannerIcon(BannerItem banner, BannerMasterVO vo)
		{
			if (banner == null) { return; }
			if (vo == null) { return; }

			banner.GetWWWImage().SetImageUrl(vo.GetImageUrl());
			banner.SetBannerMasterVO(vo);
		}

		private void SetBannerSprite(BannerItem banner, Sprite sprite)
		{
			if (banner == null) { return; }
			if (sprite == null) { return; }

			banner.GetComponent<Image>().sprite = sprite;
		}

		/// <summary>
		/// Single-banner mode only records positions, so OnClickBanner and OnPointerUp can measure
		/// the tap distance.
		/// </summary>
		private void AddTouchListener()
		{
			if (m_swipeListener != null) { return; }

			m_swipeListener = TouchListener.Build("BannerControllerTouchListener");

			if (m_swipeListener == null) { return; }

			m_swipeListener.UseWorldPoint();
			m_swipeListener.SetTouchBegan = TouchBegin;
			m_swipeListener.SetTouchMoved = TouchMoved;
			m_swipeListener.SetTouchEnded = TouchEnd;
		}

		private void TouchBegin(Vector2 pos)
		{
			if (IsSquareInside(pos, true))
			{
				m_swipeStartPos = pos.x;
				m_nowPos = pos.x;
			}
		}

		private void TouchMoved(Vector2 pos)
		{
			m_nowPos = pos.x;
			m_swipeEndPos = pos.x;
		}

		private void TouchEnd(Vector2 pos)
		{
			if (IsSquareInside(pos))
			{
				m_nowPos = pos.x;
				m_swipeEndPos = pos.x;

				var distance = Math.Abs(m_swipeStartPos - m_swipeEndPos);

				if (distance < 10f)
				{

				}
			}
		}

		private void AddSwipeListener()
		{
			if (m_swipeListener != null) { return; }

			m_swipeListener = TouchListener.Build("BannerControllerTouchListener");

			if (m_swipeListener == null) { return; }

			m_swipeListener.UseWorldPoint();
			m_swipeListener.SetTouchBegan = SwipeBegin;
			m_swipeListener.SetTouchMoved = SwipeMove;
			m_swipeListener.SetTouchEnded = SwipeEnd;
			m_swipeListener.SetTouchCanceled = SwipeCancel;
		}

		/// <summary>
		/// Touches that start outside the banner area clear m_isBannerSwiping, so SwipeMove and
		/// SwipeEnd ignore them. Inside, auto-slide stops until SwipeEnd restarts it.
		/// </summary>
		private void SwipeBegin(Vector2 pos)
		{
			if (IsSquareInside(pos, true))
			{
				m_isBannerSwiping = true;

				m_bannerParentPositionX = m_bannerParent.position.x;

				m_swipeStartPos = m_swipeEndPos = pos.x;
				m_nowPos = pos.x;

				StopAutoSlide();
			}
			else
			{
				m_isBannerSwiping = false;
			}
		}

		/// <summary>
		/// While the drag is shorter than one width, the parent follows the finger by each event's
		/// delta. Once it reaches a full width, the parent snaps to exactly one width from its
		/// start and the end position is pinned to start plus or minus the width. For example,
		/// start 100 and finger at 300 gives a move of 200, which is at least 184, so it snaps.
		/// </summary>
		private void SwipeMove(Vector2 pos)
		{
			if (m_bannerMasters == null) { return; }

			if (m_bannerMasters.Length == 1)
			{
				m_swipeEndPos = m_swipeStartPos;
				return;
			}

			var move = pos.x - m_swipeStartPos;

			if (m_isBannerSwiping)
			{
				if (Math.Abs(move) < m_bannerWidth)
				{
					m_prePos = m_nowPos;
					m_nowPos = pos.x;
					m_swipeEndPos = m_nowPos;
					var vector = new Vector3(m_nowPos - m_prePos, 0, 0);
					m_bannerParent.Translate(vector);
					m_isFullSlide = false;
				}
				else
				{
					var ve = new Vector3((m_bannerParent.position.x < m_bannerParentPositionX
						? m_bannerParentPositionX - m_bannerWidth
						: m_bannerParentPositionX + m_bannerWidth), m_bannerParent.position.y, 0);

					m_bannerParent.position = ve;
					m_swipeEndPos = (m_swipeStartPos > m_swipeEndPos
						? m_swipeStartPos - m_bannerWidth
						: m_swipeStartPos + m_bannerWidth);
					m_nowPos = m_swipeEndPos;
					m_isFullSlide = true;
				}
			}
		}

		/// <summary>
		/// A release under one width uses the release point; longer drags keep the end position
		/// pinned by SwipeMove. The slide then runs and auto-slide restarts.
		/// </summary>
		private void SwipeEnd(Vector2 pos)
		{
			if (m_bannerMasters == null) { return; }

			var distance = Math.Abs(m_swipeStartPos - pos.x);

			if (m_isBannerSwiping == false) { return; }

			if (distance < m_bannerWidth)
			{
				m_swipeEndPos = pos.x;
			}

			if (m_bannerMasters.Length != 1)
			{
				SlideBanner();
				m_isBannerSwiping = false;
				m_isFullSlide = false;
				StartAutoSlide();
			}
		}

		private void SwipeCancel(Vector2 pos)
		{
			m_isBannerSwiping = false;
		}

		/// <summary>
		/// A tap under 10 units calls the current slot's click, which returns into OnClickBanner or
		/// OnClickBannerDirectWebView through the bindings set in Awake.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			Debug.Log(gameObject.name);
			var distance = Math.Abs(m_swipeStartPos - m_nowPos);

			if (distance < 10f)
			{
				m_currentBanner.OnClickBanner();
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{

		}

		/// <summary>
		/// Touch is disabled here and enabled again at the end of each path, in
		/// OnCompleteAnimationBanner for tweens. Full slides switch at once. Drags under 80 units
		/// spring back, and longer ones tween onward; a left drag of 120 tweens the parent 64
		/// further left.
		/// </summary>
		private void SlideBanner(Direction direction, float distance = m_bannerWidth, bool isFullSlide = false)
		{
			m_swipeListener.DisabledTouch();

			if (isFullSlide)
			{
				m_isBannerSlide = true;
				SwitchingBanner(direction);
				ChangeBannerImages();
				TranslateBanner(direction);
				m_swipeListener.EnabledTouch();
			}
			else
			{
				if (distance < 80f)
				{
					m_isBannerSlide = false;
					BackSlideBanner(direction, distance);
				}
				else
				{
					m_isBannerSlide = true;
					AnimationBanner(direction, distance);
				}
			}
		}

		/// <summary>
		/// A finger that ends left of where it started slides left, which brings the next banner to
		/// the center. A zero distance does nothing.
		/// </summary>
		private void SlideBanner()
		{
			var distance = Math.Abs(m_swipeStartPos - m_swipeEndPos);

			if (distance == 0f)
			{
				return;
			}

			if (m_swipeStartPos > m_swipeEndPos)
			{
				SlideBanner(Direction.left, distance, m_isFullSlide);
			}
			else if (m_swipeStartPos < m_swipeEndPos)
			{
				SlideBanner(Direction.right, distance, m_isFullSlide);
			}
		}

		/// <summary>
		/// Tweens the parent by the rest of a step (width minus distance) over 0.5 s. A distance
		/// equal to the full width is treated as 0, so an auto-slide call with 184 moves a whole
		/// width instead of zero.
		/// </summary>
		private void AnimationBanner(Direction direction, float distance)
		{
			if (distance == m_bannerWidth)
			{
				distance = 0f;
			}

			var ht = iTween.Hash("x", m_bannerParent.transform.position.x + (int)direction * (m_bannerWidth - distance),
				"time", 0.50,
				"onstart", "OnStartAnimationBanner",
				"onstarttarget", gameObject,
				"onstartparams", direction,
				"onupdate", "UpdateAnimationBanner",
				"onupdatetarget", gameObject,
				"onupdateparams", direction,
				"oncomplete", "OnCompleteAnimationBanner",
				"oncompleteparams", direction,
				"oncompletetarget", gameObject);

			iTween.MoveTo(m_bannerParent.gameObject, ht);
		}

		/// <summary>
		/// Slot roles rotate when the tween starts, so ReplaceBannerSelectedImage in each update
		/// already highlights the new current dot.
		/// </summary>
		private void OnStartAnimationBanner(Direction dir)
		{
			if (m_isBannerSlide == true)
			{
				SwitchingBanner(dir);
			}
		}

		private void UpdateAnimationBanner(Direction dir)
		{
			ReplaceBannerSelectedImage();
		}

		/// <summary>
		/// After the tween, neighbors are refilled for the current banner. For real slides the
		/// recycled slot is moved across, and touch input resumes.
		/// </summary>
		private void OnCompleteAnimationBanner(Direction dir)
		{
			ChangeBannerImages();

			if (m_isBannerSlide == true)
			{
				TranslateBanner(dir);
			}

			m_swipeListener.EnabledTouch();
		}

		/// <summary>
		/// Tweens the opposite way by width minus distance, which AnimationBanner turns back into
		/// the dragged distance. A left drag of 50 gives AnimationBanner(right, 134), which moves
		/// right by 184-134 = 50.
		/// </summary>
		private void BackSlideBanner(Direction direction, float distance)
		{
			if (distance == 0f)
			{
				return;
			}

			if (direction == Direction.left)
			{
				AnimationBanner(Direction.right, m_bannerWidth - distance);
			}
			else if (direction == Direction.right)
			{
				AnimationBanner(Direction.left, m_bannerWidth - distance);
			}
		}

		/// <summary>
		/// Moving left, the old previous slot becomes next (recycled to the right), next becomes
		/// current and current becomes previous; moving right is the mirror case. The recycled
		/// slot's image is hidden until ChangeBannerImages refills it.
		/// </summary>
		private void SwitchingBanner(Direction dir)
		{
			BannerItem b = null;
			switch (dir)
			{
				case Direction.left:
					b = m_preBanner;
					m_preBanner = m_currentBanner;
					m_currentBanner = m_nextBanner;
					m_nextBanner = b;

					m_nextBanner.GetWWWImage().Invisible();
					break;

				case Direction.right:
					b = m_preBanner;
					m_preBanner = m_nextBanner;
					m_nextBanner = m_currentBanner;
					m_currentBanner = b;

					m_preBanner.GetWWWImage().Invisible();
					break;
			}
		}

		/// <summary>
		/// 552 is three banner widths (3 x 184), moving the recycled slot from one end of the row
		/// to the other. The move is applied after WaitOneFrame.
		/// </summary>
		private void TranslateBanner(Direction dir)
		{
			switch (dir)
			{
				case Direction.left://右にずらす
					WaitOneFrame(() =>
					{
						m_nextBanner.transform.Translate(new Vector3(552f, 0f));
					});
					break;

				case Direction.right://左にずらす
					WaitOneFrame(() =>
					{
						m_preBanner.transform.Translate(new Vector3(-552f, 0f));
					});
					break;
			}
		}

		/// <summary>
		/// A starting touch must fall inside the mask's canvas rect. Later touches also count if
		/// shifting them right by one canvas width puts them inside, which means up to one width to
		/// its left.
		/// </summary>
		private bool IsSquareInside(Vector2 touchPos, bool isBegin = false)
		{
			var canvas = m_rectMask2D.canvasRect;

			if (canvas.Contains(touchPos) == true)
			{
				return true;
			}

			if ((isBegin == false) && canvas.Contains(new Vector2(touchPos.x + canvas.width, touchPos.y)) == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Slides left by a full width every 4 s, and ends when a swipe is in progress or
		/// StopAutoSlide has set the stop flag.
		/// </summary>
		private IEnumerator AutoSlide()
		{
			while (true)
			{
				if (m_isBannerSwiping == true)
				{
					yield break;
				}

				if (m_isCoroutineStop == true)
				{
					yield break;
				}

				yield return new WaitForSeconds(4f);

				SlideBanner(Direction.left, m_bannerWidth, false);

				if (m_isCoroutineStop == true)
				{
					yield break;
				}
			}
		}

		/// <summary>
		/// Clears the stop flag and starts a new coroutine. It is called from Open, SwipeEnd and
		/// OnEnable.
		/// </summary>
		public void StartAutoSlide()
		{
			m_isCoroutineStop = false;

			if (m_bannerMasters == null) { return; }

			if (m_bannerMasters.Length == 1) { return; }

			m_autoSlideIEnumerator = AutoSlide();

			m_autoSlideCoroutine = StartCoroutine(m_autoSlideIEnumerator);
		}

		/// <summary>
		/// Acts only when both references are set, and clears them so the next StartAutoSlide
		/// creates a fresh enumerator.
		/// </summary>
		public void StopAutoSlide()
		{
			if (m_autoSlideIEnumerator == null)
			{
				return;
			}

			if (m_autoSlideCoroutine == null)
			{
				return;
			}

			m_isCoroutineStop = true;

			StopCoroutine(m_autoSlideIEnumerator);

			m_autoSlideCoroutine = null;
			m_autoSlideIEnumerator = null;
		}

		private void OnEnable()
		{
			StartAutoSlide();
		}

		private void OnDisable()
		{
			StopAutoSlide();
		}
	}
}
