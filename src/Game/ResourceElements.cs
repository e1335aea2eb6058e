/*
 * Declares the data shapes for in-game resources: Resource pairs a ResourceType with an integer
 * amount, and ResourceType gives each kind a fixed number.
 */
namespace Game
{
    namespace VO
    {
        /**
         * 資源1単位を表す構造体の集合
         */
        public class ResourceElements
        {
            // リソース: ゲーム内で扱う各資源の1単位分を保持する構造体
            public struct Resource
            {
                public ResourceType type;
                public int value;

                public Resource(ResourceType type, int value)
                {
                    this.type = type;
                    this.value = value;
                }
            }

            // リソースタイプ：ゲーム内で扱う各資源
            public enum ResourceType : int
            {
				/// <summary>
				/// Values start at 1, so a default Resource has type 0, which matches no member.
				/// </summary>
				Coin						= 1,
                Gem                         = 2,
            }
        }
    }
}
