/*
 * Shows language-specific objects and writes one string into several Text components.
 */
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
			// The flag is fixed to false, so every Japanese object is hidden and every
			// non-Japanese object is shown.
			bool japanese = false;
			if (m_japaneseGameObject != null) {
				foreach (GameObject target in m_japaneseGameObject) {
					SetActive(target, japanese);
				}
			}
			if (m_nonJapaneseGameObject != null) {
				foreach (GameObject target in m_nonJapaneseGameObject) {
					SetActive(target, !japanese);
				}
			}
		}

		public void SetText(int v)
		{
			// Formats the number with ToString and takes the string path.
			SetText(v.ToString());
		}

		public void SetText(string v)
		{
			// With no array assigned the call does nothing; otherwise every listed Text gets the
			// same value.
			if (m_texts != null) {
				foreach (Text text in m_texts) {
					text.text = v;
				}
			}
		}
	}
}
