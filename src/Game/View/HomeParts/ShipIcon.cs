/*
 * Shows the ship shop icon. ChangeImage chooses one of two prefabs depending on whether the player
 * has the ship cat, and loads it from the ship asset bundle under m_iconParent. When loading
 * finishes, the prefab's child button is wired to the tap callback. Both setters should be called
 * before ChangeImage.
 */
using UnityEngine;
using Core;
using Game.Common;
using Game.Assets;

namespace Game.View.HomeParts{
  
	public class ShipIcon : MyMonoBehaviour
	{
    private const string ICON_ASSETBUNDLE_NAME = "shop_icon/ship";
    [SerializeField]private Transform m_iconParent;

    private bool m_haveShipCat;
    private Callback m_onShipIconTached;
    
    public void SetHaveShipCat(bool v){ m_haveShipCat = v; }

    public void SetOnShipIconTached(Callback v){ m_onShipIconTached = v; }

    public void ChangeImage(){
      string prefabName = m_haveShipCat ? "Prefab/Home/ShopIcon/Ship_01" : "Prefab/Home/ShopIcon/Ship_00";

      LoadPrefab(LoadedPrefab, prefabName, ICON_ASSETBUNDLE_NAME, m_iconParent);
    }

    private void LoadedPrefab(GameObject prefab){
      // A failed load leaves the icon without a button listener.
      if(prefab == null) return;
      
      var button = GetComponentInChildren<UnityEngine.UI.Button>(prefab);
      SetButtonListener(button, m_onShipIconTached);

    }
  }

}
