/*
 * Animates a stamp popup from its current position to a target over half a second, scaling its
 * stamp image from 1 to a given factor. MoveStampTo records the start values and arms the
 * animation. Update then interpolates each frame; on arrival it snaps to the end values, runs the
 * callback once and disables itself.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Scene;
using Game.VO;
using Game.Model;

namespace Game.View.MdCollabo
{
	// -zk_002- スタンプを表示するクラス。
  public class MdCollaboStamp01 : BasePopup
  {
    // スタンプ画像を入れるゲームオブジェクト
    [SerializeField]
    GameObject m_stamp;

    // 開始地点
    Vector3 m_startPosition;

    // 終了地点
    Vector3 m_targetPosition;

    // 終了時の倍率
    float m_scale;

    // 終了した時に呼ぶメソッド
    Callback m_callback;

    // -zk_002- スタンプのアニメーションの速度
    float time = 0.5f;

    // -zk_002- 開始時刻。
    float m_startTime = -1f;

    // -zk_002- スタンプを置いたり、倍率を変更するメソッド
    public void MoveStampTo(Vector3 targetPosition, float scale, Callback callback)
    {
      // A non-negative start time is what makes Update run the animation; -1 means idle.
      m_startTime = UnityEngine.Time.timeSinceLevelLoad;
      m_startPosition = transform.position;
      m_targetPosition = targetPosition;
      m_scale = scale;
      m_callback = callback;
    }

    // ==================== プレファブを取ってくるメソッド ====================
    public static GameObject Build()
    {
      return Build("Prefab/EvdeVia'sUI/Stamp_01", new Param(false, false, false));
    }

    // ==================== 毎フレームの更新処理 ====================
    void Update()
    {
      if (m_startTime < 0f)
      {
        return;
      }

      // -zk_002-経過時間をはかるやつ。
      var progressTime = UnityEngine.Time.timeSinceLevelLoad - m_startTime;

      // -zk_002-たどり着いた時にやる処理。
      if (progressTime > time)
      {
        // Clearing the start time and disabling the component end the animation, so a later
        // MoveStampTo only animates if the component is enabled again.
        m_startTime = -1f;
        transform.position = m_targetPosition;
        if (m_stamp != null)
        {
          m_stamp.transform.localScale = new Vector3(m_scale, m_scale, 1);
        }

        SafePerform(m_callback);

        // -zk_002-毎フレームの更新処理を切る。
        this.enabled = false;
        return;
      }

      // -zk_002-割合を計算する。
      var ratio = progressTime / time;

      // -zk_002-座標を更新
      transform.position = Vector3.Lerp(m_startPosition, m_targetPosition, ratio);

      // ratio is elapsed time over 0.5 s, so 0.25 s in gives 0.5. Scale starts at 1 whatever the
      // stamp's scale was; with m_scale 0.4 and ratio 0.5 it is 1 - 0.6 × 0.5 = 0.7.
      if (m_stamp != null)
      {
        // -zk_002-倍率を更新 - 余白フィールドの小さなスタンプを表示する時使う。
        var scale = 1f - (1f - m_scale) * ratio;
        m_stamp.transform.localScale = new Vector3(scale, scale, 1);
      }
    }
  }
}
