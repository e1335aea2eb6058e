/*
 * Describes one customer character. It builds sprite prefab paths for each body part from the
 * codes position01 to position05, and maps each Voice to a sound effect number. The constructor
 * stores the Data row and fills m_voiceData from its voice_* fields. The three Get…PrefabNames
 * methods call the same helpers in the same order and differ only in the face helper. GetVoice
 * turns a stored number into a SoundManager.Se value, with None as the fallback.
 */
using System.Collections.Generic;
using Core;

/// <summary>
/// 人物マスタVO
/// </summary>
public class PersonMasterVO
{
    /// <summary>
    /// ボイス定義
    /// </summary>
    public enum Voice
    {
        /// <summary>
        /// Each Voice member is a key in m_voiceData and is tied to one voice_* field in the
        /// constructor. The Data field voice is not part of that table.
        /// </summary>
        COME = 0, // 来店
        CHANGE_EXCELLENT = 1, // 注文をするとき excellent
        CHANGE_GREAT = 2, // 注文をするとき great
        /// <summary>
        /// CHANGE_ANGREE reads voice_become_none, and ANGREE further down reads voice_none.
        /// </summary>
        CHANGE_ANGREE = 3, // 注文をするとき none
        /// <summary>
        /// MISS reads voice_return.
        /// </summary>
        MISS = 4, // 提供が遅いときにでる
        PERFECT = 5, // 評価がperfectの評価がでた時
        EXCELLENT = 6, // 評価がexcellentの評価がでた時
        GREAT = 7, // 評価がgreatの評価がでた時
        ANGREE = 8, // 評価がangreeの評価がでた時（怒っている時）
        REQUEST_BONUS = 9, // ボーナス料理要求
        SUBSTITUTE = 10, // 要望食材持ち込み
    }

    /// <summary>
    /// プレハブパス
    /// </summary>
    private static readonly string PREFAB_PATH = "Prefab/Stage/Customer/Sprites/Front/";

    /// <summary>
    /// パラメータ定義
    /// </summary>
    public struct Data
    {
        /// <summary>
        /// 番号
        /// </summary>
        public int code;

        /// <summary>
        /// position1
        /// </summary>
        public int position01;

        /// <summary>
        /// position2
        /// </summary>
        public int position02;

        /// <summary>
        /// position3
        /// </summary>
        public int position03;

        /// <summary>
        /// position4
        /// </summary>
        public int position04;

        /// <summary>
        /// position5
        /// </summary>
        public int position05;

        /// <summary>
        /// ボイス
        /// </summary>
        public int voice;

        /// <summary>
        /// 来店ボイス
        /// </summary>
        public int voice_come;

        /// <summary>
        /// 変更（良）
        /// </summary>
        public int voice_become_excellent;

        /// <summary>
        /// 変更（普通）
        /// </summary>
        public int voice_become_great;

        /// <summary>
        /// 変更（悪い）
        /// </summary>
        public int voice_become_none;

        /// <summary>
        /// 申し訳なさそうな顔の預かり
        /// </summary>
        public int voice_return;

        /// <summary>
        /// 申し訳なさそうな顔
        /// </summary>
        public int voice_perfect;

        /// <summary>
        /// 照れた顔
        /// </summary>
        public int voice_excellent;

        /// <summary>
        /// 笑顔
        /// </summary>
        public int voice_great;

        /// <summary>
        /// 通常
        /// </summary>
        public int voice_none;

        /// <summary>
        /// ボーナス要求
        /// </summary>
        public int voice_bonus_item;

        /// <summary>
        /// 要望食材
        /// </summary>
        public int voice_substitute;
    }

    /// <summary>
    /// データ
    /// </summary>
    private PersonMasterVO.Data m_data;

    /// <summary>
    /// 各ボイスのSE番号テーブル
    /// </summary>
    private Dictionary<Voice, int> m_voiceData;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PersonMasterVO(PersonMasterVO.Data data = new PersonMasterVO.Data())
    {
        // With the default argument every field is zero, so all prefab slots become empty strings
        // and every voice maps to the number 0.
        m_data = data;
        // Built once from the copied struct, so later changes to the caller's Data do not reach
        // this table.
        m_voiceData = new Dictionary<Voice, int>()
        {
            { Voice.COME, m_data.voice_come },
            { Voice.CHANGE_EXCELLENT, m_data.voice_become_excellent },
            { Voice.CHANGE_GREAT, m_data.voice_become_great },
            { Voice.CHANGE_ANGREE, m_data.voice_become_none },
            { Voice.MISS, m_data.voice_return },
            { Voice.PERFECT, m_data.voice_perfect },
            { Voice.EXCELLENT, m_data.voice_excellent },
            { Voice.GREAT, m_data.voice_great },
            { Voice.ANGREE, m_data.voice_none },
            { Voice.REQUEST_BONUS, m_data.voice_bonus_item },
            { Voice.SUBSTITUTE, m_data.voice_substitute }
        };
    }

    /// <summary>
    /// 番号の取得
    /// </summary>
    public int GetCode()
    {
        // Returned straight from the stored row; a default Data gives 0.
        return m_data.code;
    }

    /// <summary>
    /// 笑顔表情用プレハブ名一覧の取得
    /// </summary>
    public List<string> GetSmilePrefabNames()
    {
        // The list always has five entries in this order: back hair, body, head, face, accessory.
        // An unused part adds String.Empty, so each index always means the same part.
        List<string> list = new List<string>();
        GetBackhairPrefabName(ref list);
        GetBodyPrefabName(ref list);
        GetHeadPrefabName(ref list);
        GetSmilePrefabName(ref list);
        GetAccessoryPrefabName(ref list);
        return list;
    }

    /// <summary>
    /// 通常表情用プレハブ名一覧の取得
    /// </summary>
    public List<string> GetNormalPrefabNames()
    {
        // Same sequence as GetSmilePrefabNames, with the normal face in the fourth slot.
        List<string> list = new List<string>();
        GetBackhairPrefabName(ref list);
        GetBodyPrefabName(ref list);
        GetHeadPrefabName(ref list);
        GetNormalPrefabName(ref list);
        GetAccessoryPrefabName(ref list);
        return list;
    }

    /// <summary>
    /// 怒り表情用プレハブ名一覧の取得
    /// </summary>
    public List<string> GetAngreePrefabNames()
    {
        // Same sequence as GetSmilePrefabNames, with the angry face folder in the fourth slot.
        List<string> list = new List<string>();
        GetBackhairPrefabName(ref list);
        GetBodyPrefabName(ref list);
        GetHeadPrefabName(ref list);
        GetAngreePrefabName(ref list);
        GetAccessoryPrefabName(ref list);
        return list;
    }

    /// <summary>
    /// 後ろ髪用プレハブ名の取得
    /// </summary>
    private void GetBackhairPrefabName(ref List<string> list)
    {
        // Only a positive code produces a path; zero or a negative code gives an empty slot.
        if (m_data.position01 > 0)
        {
            // Example: position01 = 12 gives "Prefab/Stage/Customer/Sprites/Front/backhair/12".
            list.Add(PREFAB_PATH + "backhair/" + m_data.position01);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 体用プレハブ名の取得
    /// </summary>
    private void GetBodyPrefabName(ref List<string> list)
    {
        // position02 picks the body sprite under the body/ folder, with the same positive-only
        // rule.
        if (m_data.position02 > 0)
        {
            list.Add(PREFAB_PATH + "body/" + m_data.position02);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 頭部用プレハブ名の取得
    /// </summary>
    private void GetHeadPrefabName(ref List<string> list)
    {
        if (m_data.position03 > 0)
        {
            list.Add(PREFAB_PATH + "head/" + m_data.position03);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 笑顔表情用プレハブ名の取得
    /// </summary>
    private void GetSmilePrefabName(ref List<string> list)
    {
        // All three face helpers read position04 and differ only in the folder: face/smile,
        // face/normal or face/angry.
        if (m_data.position04 > 0)
        {
            list.Add(PREFAB_PATH + "face/smile/" + m_data.position04);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 通常表情用プレハブ名の取得
    /// </summary>
    private void GetNormalPrefabName(ref List<string> list)
    {
        if (m_data.position04 > 0)
        {
            list.Add(PREFAB_PATH + "face/normal/" + m_data.position04);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 怒り表情用プレハブ名の取得
    /// </summary>
    private void GetAngreePrefabName(ref List<string> list)
    {
        if (m_data.position04 > 0)
        {
            list.Add(PREFAB_PATH + "face/angry/" + m_data.position04);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// アクセサリ用プレハブ名の取得
    /// </summary>
    private void GetAccessoryPrefabName(ref List<string> list)
    {
        // The accessory uses position05 and is always the last entry in the list.
        if (m_data.position05 > 0)
        {
            list.Add(PREFAB_PATH + "accessory/" + m_data.position05);
        }
        else
        {
            list.Add(string.Empty);
        }
    }

    /// <summary>
    /// 指定したボイスのSE番号の取得
    /// </summary>
    public SoundManager.Se GetVoice(Voice voice)
    {
        int index;
        // Two checks must both pass: the voice has to be a key in m_voiceData, and its number has
        // to be a defined SoundManager.Se member. If either fails, control falls through to the
        // None fallback.
        if (m_voiceData.TryGetValue(voice, out index)
            && System.Enum.IsDefined(typeof(SoundManager.Se), index))
            return (SoundManager.Se)(int)System.Enum.ToObject(typeof(SoundManager.Se), index);
        // None is returned for any voice that is missing from the table or whose number is not a
        // defined Se value.
        return SoundManager.Se.None;
    }

    /// <summary>
    /// レスポンス
    /// </summary>
    public struct Response
    {
        /// <summary>
        /// マスタデータ
        /// </summary>
        public Data[] person_masters;
    }
}
