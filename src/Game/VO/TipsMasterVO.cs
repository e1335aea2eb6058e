/*
 * One tip row: a description plus the scene and display condition as ints. IsDisplay uses the
 * condition and scene to decide whether the tip may be shown in a given scene, and ToString gives
 * a debug line.
 */
using UnityEngine;

namespace Game.VO
{
    public class TipsMasterVO
    {
        private Data m_data;

        public TipsMasterVO(Data data)
        {
            m_data = data;
        }

        public struct Data
        {
            public string note;
            public int code;
            public string description;
            public int scene;
            public int condition;
        }

        public enum DisplayCondition
        {
            AllVersion = 0,  // どの仕様でも表示
            OnlyJapanese = 1,  //　日本仕様
            OnlyForeign = 2,　//　海外仕様
        }

        public enum DisplayScene
        {
            Disable = -1,
            AnyWhere = 0,  //どこでも表示
            GotoHome = 1,  
            GotoCooking = 2,
            GotoRankingEventStage = 3,
            GotoCollectionEventStage = 4,
            GotoCollaborationStage = 5,
            GotoUpgrade = 6,
        }

        public int GetCode()
        {
            return m_data.code;
        }

        public string GetDescription()
        {
            return m_data.description;
        }

        public DisplayScene GetScene()
        {
            // Plain cast with no range check, so a number missing from DisplayScene comes back as
            // an unnamed enum value that only AnyWhere tips or an equal argument can match.
            return (DisplayScene)m_data.scene;
        }

        public DisplayCondition GetCondition()
        {
            return (DisplayCondition)m_data.condition;
        }

        public bool IsDisplay(DisplayScene scene)
        {
            DisplayCondition condition = GetCondition();
            // OnlyJapanese tips are rejected before the scene is examined; OnlyForeign and
            // AllVersion both go on to the scene test.
            if (condition == DisplayCondition.OnlyJapanese)
            {
                return false;
            }

            DisplayScene s = GetScene();
            // E.g. a GotoHome tip shows for GotoHome only; a Disable tip shows only when the
            // caller also passes Disable.
            if (scene == s)
            {
                return true;
            }

            // AnyWhere tips show for every requested scene, provided the condition check above let
            // them through.
            if (s == DisplayScene.AnyWhere)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            // Passes the description through Core.Utils.GetLocalizationString and appends the raw
            // scene and condition ints.
            return "TipsVO:" + Core.Utils.GetLocalizationString(GetDescription()) + " Scene:" + m_data.scene + " Condition:" + m_data.condition;
        }
    }
}
