using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.Common
{
	public class LocalizeTextAndImage : MyMonoBehaviour
	{
		[SerializeField]
		private GameObject[] m_japaneseGameObject;

		[SerializeField]
		private GameObject[] m_nonJapaneseGameObject;

		[SerializeField]
		private Text[] m_texts;

		private void Awake()
		{
			// japanese is always false here, so the Japanese objects are hidden and the others
			// shown.
			bool japanese = false;
			if (m_japaneseGameObject != null) {
				GameObject[] japaneseGameObject = m_japaneseGameObject;
				foreach (GameObject target in japaneseGameObject) {
					SetActive(target, japanese);
				}
			}
			if (m_nonJapaneseGameObject != null) {
				GameObject[] nonJapaneseGameObject = m_nonJapaneseGameObject;
				foreach (GameObject target2 in nonJapaneseGameObject) {
					SetActive(target2, !japanese);
				}
			}
		}

		public void SetText(int v)
		{
			SetText(v.ToString());
		}

		public void SetText(string v)
		{
			// The same string goes to every listed Text.
			if (m_texts != null) {
				Text[] texts = m_texts;
				foreach (Text text in texts) {
					text.text = v;
				}
			}
		}
	}
}
