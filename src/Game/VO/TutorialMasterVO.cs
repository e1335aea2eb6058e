/*
 * One step of the out-of-stage tutorial, built from a master Data row. A step carries its message
 * position, finger and circle navigator settings, an optional dummy button rectangle, the
 * TutorialScene it belongs to and the user rank it requires. Steps are linked into a chain through
 * SetNext and SetPre in the same way as StageTutorialMasterVO, and int switches count as on only
 * when they equal 1.
 */
namespace Game.VO
{
    public class TutorialMasterVO
    {
        /// <summary>
        /// Field names follow the tutorial master rows; tutorial_scene is typed as the enum, so its
        /// number lands directly in TutorialScene.
        /// </summary>
        public struct Data
        {
            public int code;
            public int next_code;
            public string description;
            public int x_coordinate;
            public int y_coordinate;
            public int group_type;
            public int finger_navigator;
            public int finger_navigator_start_x_coordinate;
            public int finger_navigator_start_y_coordinate;
            public int finger_navigator_end_x_coordinate;
            public int finger_navigator_end_y_coordinate;
            public int finger_navigator_rotation;
            public double finger_navigator_moving_time;
            public int circle_navigator;
            public int circle_navigator_x_coordinate;
            public int circle_navigator_y_coordinate;
            public int circle_navigator_rotation;
            public double circle_navigator_x_axis_scale;
            public double circle_navigator_y_axis_scale;
            public int dummy_button;
            public int dummy_button_x_coordinate;
            public int dummy_button_y_coordinate;
            public int dummy_button_width;
            public int dummy_button_height;
            public TutorialScene tutorial_scene;
            public int necessary_user_rank;
            public string note;
        }

        public struct Response
        {
            public Data[] tutorial_masters;
        }

        /// <summary>
        /// Scenes are matched by equality, and declaration order doesn't follow numeric order
        /// (STAGE_START is 115, FINISHED_EVENT is 41 but declared after 54), so give new entries
        /// unused numbers and don't test ranges.
        /// </summary>
        public enum TutorialScene
        {
            NONE = 0,

            TITLE = 1,

            FORTUNE = 2,

            FORTUNE_RESULT = 3,

            DAYLY_BONUS = 4,

            HOME = 5,


            SELECT_LEVEL = 6,

            BEFORE_STAGE = 7,

            /// <summary>
            /// Declared between 7 and 8 but numbered 115, outside the nearby sequence.
            /// </summary>
            STAGE_START = 115,

            STAGE_RESULT = 8,

            AFTER_RESULT = 9,

            // ランキング案内
            // Normalチュートリアル
            NEW_FRIEND_RANKING = 10,

            // 厨房強化案内
            // Normalチュートリアル
            KITCHEN_UPGRADE = 11,

            // 厨房強化案内 完成
            // 特別チュートリアル 厨房強化が出来上がったらここから遷移するチュートリアルに飛ぶ
            // フレンドランキングモードが解放されるのでフレンドランキングチュートリアルにも飛ぶ
            KITCHEN_UPGRADE_END = 111,

            /// <summary>
            /// The number sequence here runs 13, 93, 14, 15, 116 and then 12 further down; each
            /// value must stay unique.
            /// </summary>
            ACTIBATED_RANKING = 13,

            ACTIBATED_RANKING_NEXT = 93,

            ACTIBATED_PRESENT_BOX = 14,

            ACTIBATED_OFFER = 15,

            ACTIBATED_OFFER_NEXT = 116,

            // 室内装飾案内
            INTERIOR_UPGRADE = 12,

            // 室内装飾完了案内（なじんだかな？）
            INTERIOR_UPGRADED = 16,

            //解放窓
            SHOW_UNLOCK_WINDOW = 17,

            //ユーザーランク
            USER_RANK_UP = 18,

            // 猫GetWindow待ち
            GET_CAT = 19,

            // 実績紹介
            ACTIBATED_ACHIVEMENT = 20,

            // 店アイコン解放
            GET_SHOP_ICON = 21,

            //ステージが解放された
            CAN_OPEN_NEW_STAGE = 22,

            //包丁が取れた
            INCOMPLETE_COOKING = 23,

            //焦がした
            FAILED_COOKING = 24,

            //利益が出た
            EXIST_PROFIT = 25,

            //利益を確定できる
            ACCEPTED_PROFIT = 26,

            //リザルト画面
            RESULT_SCORE = 27,

            FACEBOOK_LOGOUT = 31,

            CAN_RETRY_BINGO = 33,

            OPEN_RANKING_FROM_HOME = 34,

            OPEN_GALLERY_FROM_HOME = 35,

            // <summary>
            // ビンゴを回す演出開始
            // <summary>
            START_BINGO_ROULLETE = 37,

            // <summary>
            // 座席をビンゴマーク付きマスに移動する演出
            // <summary>
            OPEN_BINGO_SEAT = 38,

            // <summary>
            // ビンゴの２回目解放成功。 一回目スーパーステージクリア時とは限らない
            // <summary>
            OPEN_SECOND_BINGO_SEAT = 40,

            GET_CAT_INTO_COLLECTION = 42,

            GET_CAT_INTO_HOME = 43,

            GET_STAGE_ICON_INTO_HOME = 44,

            // <summary>
            // エクストラモード解放
            // <summary>
            OPEND_EXTRA_MODE = 49,

            // <summary>
            // エクストラモード2周目開始
            // <summary>
            PLAY_EXTRA_MODE = 50,

            OPEN_FORTUNE = 51,

            OPEN_FORTUNE_RESULT = 52,

            OPEN_LOGIN_BONUS = 53,

            ENDLESS_RANKING = 54,

            /// <summary>
            /// Placed after 54 but numbered 41; its position in this list has no effect on its
            /// value.
            /// </summary>
            FINISHED_EVENT = 41,

            CHECK_EVENT_RANKING = 102,

            EXIST_MEDAL = 45,

            EXIST_MEDAL_2 = 112,

            EXIST_MEDAL_3 = 113,

            EQUIPMENT_MEDAL = 114,

            OPENED_EVENT = 46,

            UNRELEASED_EVENT_STAGE = 47,

            SHOW_EVNET_TOP = 48,

            MD_COLLABO_OPEN = 55,

            /// <summary>
            /// Second stage of the collabo opening, numbered 119, far from MD_COLLABO_OPEN's 55.
            /// </summary>
            MD_COLLABO_OPEN2 = 119,

            MD_COLLABO_GET_STAMP = 56,

            MD_COLLABO_ALL_CLEARED = 57,

            COLLABO_OPEN = 58,

            COLLABO_STAGE_START = 59,
        }

        /// <summary>
        /// The string differs from StageTutorialMasterVO.CLEARED_TUTORIAL_CODES, which adds a
        /// STAGE_ prefix.
        /// </summary>
        public const string CLEARED_TUTORIAL_CODES = "CLEARED_TUTORIAL_CODES";
        public const string UPDATED_CLEARED_TUTORIAL = "UPDATED_CLEARED_TUTORIAL";

        /// <summary>
        /// True until SetPre is called, so the head of the chain keeps it.
        /// </summary>
        private bool m_isBeginning = true;

        private Data m_data;
        /// <summary>
        /// Set only through SetNext and SetPre and never derived from next_code here.
        /// </summary>
        private TutorialMasterVO m_next;
        private TutorialMasterVO m_pre;

        public TutorialMasterVO(Data data)
        {
            m_data = data;
        }

        public void SetNext(TutorialMasterVO next)
        {
            // Forward link only; also call SetPre on the next step for the back link.
            this.m_next = next;
        }

        public bool IsBeginning(){
            return m_isBeginning;
        }

        public void SetPre(TutorialMasterVO pre)
        {
            // Even SetPre(null) marks the step as not the beginning.
            m_pre = pre;
            m_isBeginning = false;
        }

        public TutorialMasterVO GetNext()
        {
            return m_next;
        }

        public TutorialMasterVO GetPre()
        {
            return m_pre;
        }

        public bool HaveChildTutorial()
        {
            // Reflects the SetNext link, not next_code.
            return null != m_next;
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public int GetNextCode()
        {
            return m_data.next_code;
        }

        public string GetMessage()
        {
            return m_data.description;
        }

        public float GetPositionX()
        {
            // The int coordinate is widened to float.
            return m_data.x_coordinate;
        }

        public float GetPositionY()
        {
            return m_data.y_coordinate;
        }

        public bool DisplayNavigator()
        {
            // Only exactly 1 shows the finger navigator.
            return 1 == m_data.finger_navigator;
        }

        public int GetNabigatorStartPositionX()
        {
            return m_data.finger_navigator_start_x_coordinate;
        }

        public int GetNabigatorStartPositionY()
        {
            return m_data.finger_navigator_start_y_coordinate;
        }

        public int GetNabigatorGoalPositionX()
        {
            return m_data.finger_navigator_end_x_coordinate;
        }

        public int GetNabigatorGoalPositionY()
        {
            return m_data.finger_navigator_end_y_coordinate;
        }

        public float GetNabigatorAnimationTime()
        {
            // Narrowed from double to float.
            return (float)m_data.finger_navigator_moving_time;
        }

        public bool DisplayCircleNavigator()
        {
            return 1 == m_data.circle_navigator;
        }

        public int GetCircleNabigatorStartPositionX()
        {
            return m_data.circle_navigator_x_coordinate;
        }

        public int GetCircleNabigatorStartPositionY()
        {
            return m_data.circle_navigator_y_coordinate;
        }

        public float GetCircleNabigatorScaleX()
        {
            return (float)m_data.circle_navigator_x_axis_scale;
        }

        public float GetCircleNabigatorScaleY()
        {
            return (float)m_data.circle_navigator_y_axis_scale;
        }

        public int GetCircleNavigatorRotation()
        {
            return m_data.circle_navigator_rotation;
        }

        public int GetFingerNavigatorRotation()
        {
            return m_data.finger_navigator_rotation;
        }

        public bool UseDummyButton()
        {
            // Only exactly 1 turns on the dummy button; the four dummy button fields below give
            // its position and size.
            return 1 == m_data.dummy_button;
        }

        public int GetDummyButtonPositionX()
        {
            return m_data.dummy_button_x_coordinate;
        }

        public int GetDummyButtonPositionY()
        {
            return m_data.dummy_button_y_coordinate;
        }

        public int GetDummyButtonWidth()
        {
            return m_data.dummy_button_width;
        }

        public int GetDummyButtonHeight()
        {
            return m_data.dummy_button_height;
        }

        public bool IsMatchTutorialScene(TutorialScene scene)
        {
            // Plain enum equality on the step's scene.
            return scene == m_data.tutorial_scene;
        }

        public TutorialScene GetTutorialScene()
        {
            return m_data.tutorial_scene;
        }

        public int GetNecessaryUserRank()
        {
            // Returned raw; no comparison with the player's rank is made here.
            return m_data.necessary_user_rank;
        }

        /// <summary>
        /// グループタイプを返す。グループタイプ0 は後方互換の為、_typeが不一致の時は return;
        /// </summary>
        /// <returns>グループタイプ</returns>
        public int GetGroupType()
        {
            return m_data.group_type;
        }

        public override string ToString()
        {
            // Built by concatenation, e.g. code 5 with next_code 6 gives "Tutorial:5 Next:6".
            string str = string.Empty;
            str += "Tutorial:" + GetCode();
            str += " Next:" + GetNextCode();
            return str;
        }
    }
}
