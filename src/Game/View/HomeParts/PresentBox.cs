/*
 * Popup with a gift box that opens on the first release of a touch or left mouse press. SetTrophy
 * spawns the closed and open box prefabs under the button parent and shows only the closed one.
 * Update compares each frame's press state with the previous frame's. On a press-then-release it
 * swaps to the open box, queues the receive handle through DelayAndRun with 1, and closes the
 * popup when the open box's animator finishes. m_isOpened makes this happen only once.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Assets;
using Game.VO;

namespace Game.View.HomeParts{
	public class PresentBox : BasePopup
  {
    public static readonly string RECIEVE_HANDLE = "recieve";
    
    [SerializeField]private GameObject m_buttonParent;
    
    private TrophyVO m_trophy;
    private bool m_isTouch;
    private bool m_isOpened;

    private GameObject m_closePresentBox;
    private GameObject m_openPresentBox;

    public static GameObject Build(){
      return null;
    }
    
    void Update()
    {
      // Detecting the release, not the press: pressed last frame and not this frame leaves isTouch
      // true and m_isTouch false, which triggers the box.
      bool isTouch = m_isTouch;

      if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
        m_isTouch = true;
      } else {
        m_isTouch = false;
      }
      
      if(isTouch && ! m_isTouch && ! m_isOpened){
        m_isOpened = true;
        OnRecieveButton();
      }
    }

    public void SetTrophy(TrophyVO value){
      m_trophy = value;
      SetParams();
    }

    //プレゼントボックスの初期化
    private void SetParams(){
      // Both boxes exist from the start so the tap only has to flip their active states.
      m_closePresentBox = SetPrefab(GetPresentBoxButtonPrefabPath(), m_buttonParent, false);
      m_openPresentBox = SetPrefab(GetPresentBoxOpenPrefabPath(), m_buttonParent, false);

      SetActive(m_closePresentBox, true);
      SetActive(m_openPresentBox, false);
    }

    //閉じたプレゼントボックスのPrefabパス
    private string GetPresentBoxButtonPrefabPath(){
      return "Prefab/Home/Effect/Giftbox_00";
    }

    //開けたプレゼントボックスのPrefabパス
    private string GetPresentBoxOpenPrefabPath(){
      return "Prefab/Home/Effect/Giftbox_01";
    }

    //プレゼントボックスをタップした時
    private void OnRecieveButton(){
      SetActive(m_closePresentBox, false);
      SetActive(m_openPresentBox, true);
      DelayAndRun(1, ()=>{ Call(RECIEVE_HANDLE); });

      // The popup is closed only after the open box's animator finishes, independent of the
      // delayed receive call.
      WaitForFinishAnimator(GetComponentInChildren<Animator>(m_openPresentBox), OnFinishAnimation);
    }

    //アニメーションが終わった時
    private void OnFinishAnimation(){
      Close();
    }

  }

}
