/*
 * Models one collaboration lottery menu card. Its code is fixed at construction, its lottery count
 * and new flag come from server data, and its display details come from a master record. Update
 * and SetMaster each ignore input whose code differs from the card's own. Getters that read the
 * master return 0 or an empty string until a matching master is set, except the stamp-name
 * getters, which need it set.
 */
using UnityEngine;

namespace Game.VO
{
	public class MdCollaboMenuCardVO
	{
		//
		//  Structs
		//
		public struct Data
		{
			public int collabo_lottery_code;
			public int lottery_count;
			public Data( int collaboLotteryCode )
			{
				this.collabo_lottery_code = collaboLotteryCode;
				this.lottery_count = 0;
			}
		}

		//
		//  Member Variables
		//
		private Data m_data;

		// 新規で取得したフラグ
		private bool m_isNew;

		// コラボマスター
		private Game.VO.CollaboLotteryMasterVO m_collaboLotteryMaster;


		//
		//  Constructor
		//
		public MdCollaboMenuCardVO( int code )
		{
			m_data = new Data( code );
		}

		//
		//  Public Methods
		//
		public void Update( Data data )
		{
			// Guards the code against change: data for another lottery leaves the card untouched.
			if( GetCode() != data.collabo_lottery_code )
			{
				return;
			}	// if

			m_data = data;
		}

		public void Reset()
		{
			// Keeps the code and master, so the card can be matched again by the next update.
			m_data.lottery_count = 0;
			m_isNew = false;
		}
		public void SetMaster( Game.VO.CollaboLotteryMasterVO value )
		{
			if( value == null )
			{
				return;
			}	// if

			if( GetCode() != value.GetCode() )
			{
				return;
			}	// if

			m_collaboLotteryMaster = value;
		}

		//  コード
		public int GetCode()
		{
			return m_data.collabo_lottery_code;
		}

		//  総集計数
		public int GetTotalCollectionNum()
		{
			if( m_collaboLotteryMaster == null )
			{
				return 0;
			}	// if

			return m_collaboLotteryMaster.GetTotalCollectionNum();
		}

		//  現在集計数
		public int GetCurrentCollectionNum()
		{
			return m_data.lottery_count;
		}

		//  回収済状態
		public bool IsCollected()
		{
			// With a total of 10, any count of 10 or more counts as collected. Without a master
			// the total is 0, so any non-negative count counts as collected.
			return ( GetTotalCollectionNum() <= GetCurrentCollectionNum() );
		}

		//  ImageURL
		public string GetImageUrl()
		{
			if( m_collaboLotteryMaster == null )
			{
				return string.Empty;
			}	// if

			return m_collaboLotteryMaster.GetImageUrl();
		}

		//  TitleStr
		public string GetTitleStr()
		{
			if( m_collaboLotteryMaster == null )
			{
				return string.Empty;
			}	// if

			return m_collaboLotteryMaster.GetLotteryName();
		}

		//  DescriptionURL
		public string GetDescriptionUrl()
		{
			if( m_collaboLotteryMaster == null )
			{
				return string.Empty;
			}	// if

			return m_collaboLotteryMaster.GetDescriptionUrl();
		}

		//  スタンプ名
		public string GetStampName()
		{
			// Appends the master code, passed through Core.Utils.ZeroPadding with width 2, to the
			// prefab path.
			return "Prefab/MdStampUI/MdMenuCardStamp" + Core.Utils.ZeroPadding( m_collaboLotteryMaster.GetCode(), 2 );
		}

		//  拡大スタンプ名
		public string GetLargeStampName()
		{
			return "Prefab/MdStampUI/MdMenuCardLargeStamp" + Core.Utils.ZeroPadding( m_collaboLotteryMaster.GetCode(), 2 );
		}

		//  新規スタンプ名
		public string GetNewStampName()
		{
			return "Prefab/MdStampUI/MdMenuCardStamp" + Core.Utils.ZeroPadding( m_collaboLotteryMaster.GetCode(), 2 ) + "NewEffect";
		}

		//  ボーナスジェム 100%
		public int GetBonusGemCount100()
		{
			return 3;
		}

		//  ボーナスジェム 200%
		public int GetBonusGemCount200()
		{
			return 7;
		}

		//  特別枠かどうか
		public bool IsSpecial()
		{
			// Code 1 is the only special slot.
			return ( GetCode() == 1 );
		}

		public string GetLotteryName()
		{
			if( m_collaboLotteryMaster == null )
			{
				return string.Empty;
			}	// if

			return m_collaboLotteryMaster.GetLotteryName();
		}

		// 新規で取得したものか？
		public void SetIsNew( bool value )
		{
			m_isNew = value;
		}

		public bool IsNew()
		{
			return m_isNew;
		}
	}
}
