/*
 * One step of the in-stage tutorial, built from a master Data row. A step names the cookware or
 * foodstuff and the gameplay event (Process) that trigger it, the event (FinishProcess) that
 * completes it, what may be touched, and where to draw its message and its finger and circle
 * navigators. Steps are linked into a chain only through SetNext and SetPre, so next_code is just
 * data here. Every Process predicate compares action_type with one enum value, int switches count
 * as on only when they equal exactly 1, and a shop_code of -1 matches any shop.
 */
namespace Game.VO
{
    public class StageTutorialMasterVO
    {
        /// <summary>
        /// Field names follow the stage tutorial master rows; the int switch fields (touchable,
        /// finger_navigator, circle_navigator, stop_game_time, operation_disable) are read as on
        /// only when they equal 1.
        /// </summary>
        public struct Data
        {
            public int shop_code;
            public int code;
            public int next_code;
            public string description;
            public int cookware_type;
            public int foodstuff_type;
            public int touchable_cookware_type;
            public int touchable_foodstuff_type;
            public Process action_type;
            public FinishProcess finish_action_type;
            public int x_coordinate;
            public int y_coordinate;
            public int touchable;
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
            public int speed_up_cookware_type;
            public double speed_up_cookware_time;
            public int stop_game_time;
            public int operation_disable;
            public int level;
            public string note;
            public int group_type;

        }

        public struct Response
        {
            public Data[] stage_tutorial_masters;
        }

        /// <summary>
        /// Values are compared by equality with action_type; the enum names are used as they stand.
        /// </summary>
        public enum Process
        {
            NONE = 0,
            ENABLED = 1,
            ACCEPT = 2,
            POP = 3,
            PROCESS_FINISHED = 4,
            ORDER = 5,
            FAILD = 6,
            DELIVERY_COMPLETE = 7,
            COOKING_COMPLETE = 8,
            POP_MONEY = 9,
            CANT_DELIVERY = 10,
            BONUS_ORDER = 11,
            BREAK_COOKWRE = 12,
            DELIVERY_FAILD = 13,
        }

        public const string CLEARED_TUTORIAL_CODES = "STAGE_CLEARED_TUTORIAL_CODES";
        public const string UPDATED_CLEARED_STAGE_TUTORIAL = "UPDATED_CLEARED_STAGE_TUTORIAL";

        /// <summary>
        /// True until SetPre is called, so the first step of a chain is the one that never gets a
        /// previous link.
        /// </summary>
        private bool m_isBeginning = true;

        private Data m_data;
        /// <summary>
        /// Chain links are set only through SetNext and SetPre and are never checked against
        /// next_code here.
        /// </summary>
        private StageTutorialMasterVO m_next;
        private StageTutorialMasterVO m_pre;

        public StageTutorialMasterVO(Data data)
        {
            m_data = data;
        }

        public bool IsBeginning(){
            return m_isBeginning;
        }

        /// <summary>
        /// Sets only the forward link; to make the chain walkable backwards, also call SetPre on
        /// the next step.
        /// </summary>
        public void SetNext(StageTutorialMasterVO next)
        {
            this.m_next = next;
        }

        /// <summary>
        /// Any call, even with null, marks this step as no longer the beginning.
        /// </summary>
        public void SetPre(StageTutorialMasterVO pre)
        {
            m_pre = pre;
            m_isBeginning = false;
        }

        public StageTutorialMasterVO GetNext()
        {
            return m_next;
        }

        public StageTutorialMasterVO GetPre()
        {
            return m_pre;
        }

        /// <summary>
        /// Depends only on the link set by SetNext, not on next_code, so a step whose next_code is
        /// nonzero still reports no child until it is linked.
        /// </summary>
        public bool HaveChildTutorial()
        {
            return null != m_next;
        }

        public int GetShopCode()
        {
            return m_data.shop_code;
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

        public int GetTriggerType()
        {
            // A positive cookware_type wins; otherwise the foodstuff type is returned. E.g.
            // cookware 2 and foodstuff 4 give 2, while cookware 0 and foodstuff 4 give 4.
            if (0 < m_data.cookware_type)
            {
                return m_data.cookware_type;
            }
            return GetTriggerFoodType();
        }

        public int GetTouchType()
        {
            // Same rule as GetTriggerType for touch targets: a positive touchable cookware type
            // takes precedence over the touchable foodstuff type.
            if (0 < m_data.touchable_cookware_type)
            {
                return m_data.touchable_cookware_type;
            }
            return m_data.touchable_foodstuff_type;
        }

        public int GetTriggerFoodType()
        {
            return m_data.foodstuff_type;
        }

        public Process GetTriggerCookwareProcess()
        {
            return m_data.action_type;
        }




        /// <summary>
        /// Values are compared by equality with finish_action_type.
        /// </summary>
        public enum FinishProcess
        {
            NONE = 0,
            TOUCH = 1,
            ACCEPT = 2,
            DELIVERY_COMPLETE = 3,
        }
        public FinishProcess GetFinishProcess()
        {
            return m_data.finish_action_type;
        }

        public bool IsDeliveryOnly()
        {
            // True only for DELIVERY_COMPLETE; the other finish types, including NONE, give false.
            return GetFinishProcess() == FinishProcess.DELIVERY_COMPLETE;
        }

        public bool IsAcceptFinishProcess()
        {
            return GetFinishProcess() == FinishProcess.ACCEPT;
        }

        public bool IsCurrentStageTutorial(int shopCode)
        {
            // E.g. a step with shop_code 3 matches only shop 3, while shop_code -1 matches every
            // shop.
            return shopCode == m_data.shop_code || -1 == m_data.shop_code;
        }

        public bool CheckProcess(Process process)
        {
            // General form of the single-value predicates below, each of which compares
            // action_type with one fixed Process value.
            return GetTriggerCookwareProcess() == process;
        }


        public bool IsFirstEnabled()
        {
            return GetTriggerCookwareProcess() == Process.ENABLED;
        }

        public bool IsAccept()
        {
            return GetTriggerCookwareProcess() == Process.ACCEPT;
        }

        public bool IsFaild()
        {
            return GetTriggerCookwareProcess() == Process.FAILD;
        }

        public bool IsOrder()
        {
            return GetTriggerCookwareProcess() == Process.ORDER;
        }

        public bool IsProcessFinished()
        {
            return GetTriggerCookwareProcess() == Process.PROCESS_FINISHED;
        }

        public bool IsCookingComplete()
        {
            return GetTriggerCookwareProcess() == Process.COOKING_COMPLETE;
        }

        public bool IsPopMoney()
        {
            return GetTriggerCookwareProcess() == Process.POP_MONEY;
        }

        public bool CantDelivery()
        {
            return GetTriggerCookwareProcess() == Process.CANT_DELIVERY;
        }

        public bool IsBonusOrder()
        {
            return GetTriggerCookwareProcess() == Process.BONUS_ORDER;
        }

        public bool IsBreakCookware()
        {
            return GetTriggerCookwareProcess() == Process.BREAK_COOKWRE;
        }

        public bool IsDeliveryFaild()
        {
            return GetTriggerCookwareProcess() == Process.DELIVERY_FAILD;
        }

        public bool TriggerIsFood()
        {
            // cookware_type と foodstuff_type どちらかに値が入ってるはずなのでcookwareの判定は不要
            return 0 < GetTriggerFoodType();
        }

        public bool TouchIsFood()
        {
            // Looks only at the touchable foodstuff field, so it can be true while GetTouchType
            // returns a touchable cookware type.
            return 0 < m_data.touchable_foodstuff_type;
        }


        public bool IsSatisfyConditions(FinishProcess process)
        {
            // Same comparison as GetFinishProcess() == process.
            return m_data.finish_action_type == process;
        }

        public float GetPositionX()
        {
            // The int coordinate is widened to float for the caller.
            return m_data.x_coordinate;
        }

        public float GetPositionY()
        {
            return m_data.y_coordinate;
        }

        public bool CanTouch()
        {
            // Only exactly 1 enables touching; 0, 2 or a negative value all read as false.
            return 1 == m_data.touchable;
        }

        public bool DisplayNavigator()
        {
            return 1 == m_data.finger_navigator;
        }

        public bool IsStopGameTime()
        {
            return 1 == m_data.stop_game_time;
        }

        public bool IsOperationDisable()
        {
            return 1 == m_data.operation_disable;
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
            // The double from the master is narrowed to float.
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
            // Both axis scales are narrowed from double to float.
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

        public int GetLevel()
        {
            return m_data.level;
        }
    }
}
