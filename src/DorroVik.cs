using UnityEngine;

public class DorroVik : Game.Common.MyMonoBehaviour {

  [SerializeField]
  private GameObject m_wait;

  [SerializeField]
  private GameObject m_walk;

  private Callback m_finishedAnimaiton;

  public void SetFinishedAnimationCallback(Callback callback) {

    m_finishedAnimaiton = callback;
  }

  private void SetWalking() {
    SetActive(m_wait, false);
    SetActive(m_walk, true);
  }

  private void SetWait() {
    SetActive(m_wait, true);
    SetActive(m_walk, false);

    // The finish callback runs whenever the wait pose is set, including at the end of each walk.
    SafePerform(m_finishedAnimaiton);
  }

  public void SetPosition(Vector3 pos) {
    transform.localPosition = pos;
  }

  public void StartWalkingAnimation(Vector3 pos) {
    SetWalking();
    // Moves linearly over 0.7 seconds, then calls SetWait by name on this object when it arrives.
    Game.Lib.GameUtils.MoveToWithLinear(gameObject, 0.7f, pos, "SetWait", gameObject);
  }
}
