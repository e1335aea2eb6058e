/*
 * Describes one cooking appliance level for a shop and fills the kitchen upgrade role through
 * KitchenMasterVO. Level, durability, cook time, amount, burn time and repair cost come from the
 * stored Data. Prices, required clear level, article code, times, experience, order and grade come
 * from an UpgradeMasterVO attached by SetUpgradeMaster, and read 0 while none is attached. Food,
 * drink, bonus and foodstuff checks return false and IsCookware returns true. The category decides
 * which stats are described: GetCategories expands it, and GetParam and GetCategoryDescription
 * handle each part.
 */
using UnityEngine;

namespace Game.VO
{
  //--------------------------------------------------
  // 調理機器マスタ情報VO
  //--------------------------------------------------
  public class CookwareMasterVO: KitchenMasterVO
  {
    //--------------------------------------------------
    // 列挙型定義
    //--------------------------------------------------
    // 調理設備区分
    public enum COOKWARE_CATEGORY
    {
      AMOUNT = 1,  // 調理個数
      COOK_TIME,   // 調理時間
      /// <summary>
      /// GetParam and GetCategoryDescription return empty for BOTH; GetCategories splits it into
      /// AMOUNT and COOK_TIME first.
      /// </summary>
      BOTH         // 両方
    }

    //--------------------------------------------------
    // 構造体定義
    //--------------------------------------------------
    // 単体レスポンス
    public struct Data
    {
      public int    code;            // コード
      public int    shop_code;       // ショップコード
      public string name;            // 表示名
      public string note;            // 備考
      public int    cookware_type;   // 設備種別
      public int    level;           // レベル
      public int    cookware_category;     // 区分
      public int    durability;      // 耐久度
      public double cook_time;       // 調理時間
      public int    amount;          // 調理個数
      public double burnt_time;      // 焦げる時間
      public int    repair_cost;     // 故障修理価格
    }

    // リスト
    public struct Response
    {
      public CookwareMasterVO.Data[] cookware_masters;
    }

    //--------------------------------------------------
    // Const定義
    //--------------------------------------------------
    public static readonly int NO_TROUBLE = -1; // 故障なし故障耐久度

    //--------------------------------------------------
    // メンバ変数
    //--------------------------------------------------
    private CookwareMasterVO.Data m_data;            // データ構造体
    /// <summary>
    /// Null until SetUpgradeMaster is called. Every upgrade-backed getter checks for null and
    /// returns 0.
    /// </summary>
    private UpgradeMasterVO       m_upgradeMasterVO; // アップグレード情報VO

    //--------------------------------------------------
    // コンストラクタ
    //--------------------------------------------------
    public CookwareMasterVO(CookwareMasterVO.Data data = default(CookwareMasterVO.Data))
    {
      m_data = data;
    }
    
    //--------------------------------------------------
    // アップグレード情報をセットする
    //--------------------------------------------------
    public void SetUpgradeMaster(UpgradeMasterVO value)
    {
      // Accepts any value, including null, without comparing codes. Passing null makes the
      // upgrade-backed getters return 0 again.
      m_upgradeMasterVO = value;
    }

    //--------------------------------------------------
    // 以下getter
    //--------------------------------------------------
    // 調理マスタ情報
    public CookwareMasterVO.Data GetData()
    {
      // Data is a struct, so callers get a copy and cannot change this VO's stats through it.
      return m_data;
    }

    // 設備種別
    public int GetBaseType()
    {
      return m_data.cookware_type;
    }

    // レベル
    public int GetLevel()
    {
      return m_data.level;
    }

    // 耐久度
    public int GetDurability()
    {
      return m_data.durability;
    }

    // 調理個数
    public int GetAmount()
    {
      return m_data.amount;
    }
  
    // コスト
    public int GetCost()
    {
      // 調理機器はコスト未設定
      return 0;
    }

    // コード
    public int GetCode()
    {
      return m_data.code;
    }

    // ショップコード
    public int GetShopCode()
    {
      return m_data.shop_code;
    }

    // 調理時間
    public float GetCookTime()
    {
      // Stored as a double and returned as a float.
      return (float)m_data.cook_time;
    }

    // プレハブパス
    public string GetUpgradeListPrefab()
    {
      // Empty for cookware.
      return string.Empty;
    }

    // 名前
    public string GetName()
    {
      return m_data.name;
    }

    // 食品かどうか
    public bool IsFood()
    {
      return false;
    }

    // 飲料かどうか
    public bool IsDrink()
    {
      return false;
    }

    // クリアする必要があるレベル
    public int GetRequireClearLevel()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetRequireClearLevel();
    }

    // 焦げる時間
    public float GetBurntTime()
    {
      return (float)m_data.burnt_time;
    }

    // 故障修理費
    public int GetRepiarCost()
    {
      return m_data.repair_cost;
    }

    // チップの内容かどうか
    public bool IsBonus()
    {
      return false;
    }

    // コイン料金
    public int GetPriceCoin()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetPriceCoin();
    }

    // ジェム料金
    public int GetPriceGem()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetPriceGem();
    }

    // アーティクルコード
    public int GetArticleCode()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetArticleCode();
    }

    // 期間
    public int GetReqTime()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetReqTime();
    }

    // チップ
    public int GetUpTip()
    {
      // チップはなし
      return 0;
    }

    // 客数
    public int GetUpCustomer()
    {
      // 客数はなし
      return 0;
    }

    // 上昇時間
    public int GetUpTime()
    {
      // 上昇時間はなし
      return 0;
    }

    // 即時アップグレードのジェム料金
    public int GetNoTimeUpgradeGem()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetNoTimeUpgradeGem();
    }

    // 調理設備かどうか
    public bool IsCookware()
    {
      // The only kind check in this class that returns true.
      return true;
    }

    // 食料品かどうか
    public bool IsFoodstuff()
    {
      return false;
    }

    // 区分（AMOUNT、COOK_TIME、BOTH）
    public int GetCategory()
    {
      return m_data.cookware_category;
    }

    public System.Collections.Generic.List<int> GetCategories()
    {
      System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();
      // BOTH (3) becomes [1, 2], AMOUNT gives [1] and COOK_TIME gives [2]. Any other value, such
      // as 0 from default data, is returned unchanged as a one-element list.
      if (IsCategoryBoth())
      {
        ret.Add((int)COOKWARE_CATEGORY.AMOUNT);
        ret.Add((int)COOKWARE_CATEGORY.COOK_TIME);
        return ret;
      }
      ret.Add(GetCategory());
      return ret;
    }

    private bool IsCategoryAmount()
    {
      return IsCategoryAmount(GetCategory());
    }
    private bool IsCategoryAmount(int category)
    {
      return category == (int)COOKWARE_CATEGORY.AMOUNT;
    }
    private bool IsCategoryCookTime()
    {
      return IsCategoryCookTime(GetCategory());
    }
    private bool IsCategoryCookTime(int category)
    {
      return category == (int)COOKWARE_CATEGORY.COOK_TIME;
    }
    private bool IsCategoryBoth()
    {
      return IsCategoryBoth(GetCategory());
    }
    private bool IsCategoryBoth(int category)
    {
      return category == (int)COOKWARE_CATEGORY.BOTH;
    }

    public string GetParam(int category)
    {
      if (category == (int)COOKWARE_CATEGORY.AMOUNT)
      {
        // The amount is formatted into the localized text fetched by key. For amount 4, the text
        // receives 4 as its first format argument.
        return string.Format(Core.Utils.GetLocalizationString("EVENT_659_0TSU"), GetAmount());
      }
      if (category == (int)COOKWARE_CATEGORY.COOK_TIME)
      {
        // The cook time is passed as a float, so it prints in that float's default form unless the
        // localized text gives a format.
        return string.Format(Core.Utils.GetLocalizationString("EVENT_698_0BYO"), GetCookTime());
      }
      // BOTH and unknown categories yield an empty string; pass the single categories from
      // GetCategories instead.
      return string.Empty;
    }

    /// <summary>
    /// Returns the key strings as they are, without passing them through
    /// Core.Utils.GetLocalizationString as GetParam does; BOTH and other values give an empty
    /// string.
    /// </summary>
    public string GetCategoryDescription(int category)
    {
      if (category == (int)COOKWARE_CATEGORY.AMOUNT)
      {
        return "KITCHENUPG_3_SURYO";
      }
      if (category == (int)COOKWARE_CATEGORY.COOK_TIME)
      {
        return "KITCHENUPG_2_CHORIJIKAN";
      }
      return string.Empty;
    }

    // アップグレード情報のレベルTYPEコードを参照
    public int GetTypeCode()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetTypeCode();
    }

    // アップグレード情報のUPGRADE TYPEを参照
    public int GetUpgradeType()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetUpgradeType();
    }

    // アップグレードの獲得経験値
    public int GetUpgradeExp()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      // Maps to the upgrade's GetGainExp.
      return m_upgradeMasterVO.GetGainExp();
    }

    // アップグレード順序
    public int GetUpgradeOrder()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetUpgradeOrder();
    }

    public int GetGrade()
    {
      if (m_upgradeMasterVO == null)
      {
        return 0;
      }
      return m_upgradeMasterVO.GetGrade();
    }
  }
}
