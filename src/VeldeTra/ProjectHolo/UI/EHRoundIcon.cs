/*
 * Shows a win or lose sprite for one round, set through SetRoundIconWon and refreshed in the
 * editor while not playing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldeTra.ProjectHolo.UI
{
	public class EHRoundIcon : MonoBehaviour
	{
		[SerializeField] bool CachedPlayerWonRound;
		[SerializeField] Sprite WinIcon;
		[SerializeField] Sprite LoseIcon;
		
		Image RoundImage;

		void Awake()
		{
			RoundImage = GetComponent<Image>();
		}

		void OnValidate()
		{
			if (!Application.isPlaying)
			{
				if (!RoundImage) RoundImage = GetComponent<Image>();
			
				UpdateRoundIconDisplay();
			}
		}

		public void SetRoundIconWon(bool PlayerWonRound)
		{
			CachedPlayerWonRound = PlayerWonRound;
			UpdateRoundIconDisplay();
		}

		void UpdateRoundIconDisplay()
		{
			// Does nothing until an Image has been found on the object.
			if (!RoundImage) return;

			RoundImage.sprite = CachedPlayerWonRound ? WinIcon : LoseIcon;
		}
	}
}
