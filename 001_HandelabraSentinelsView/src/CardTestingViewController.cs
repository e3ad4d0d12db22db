/*
 * Builds a test scene that previews any card from any deck. Start builds a game holding every
 * available deck, restores the last scale, flip, foil and identifier settings from PlayerPrefsX,
 * and rebuilds the last card. CreateCard first looks the identifier up among the game's cards and
 * then among promo definitions. It applies foil and flip to the model and spawns either a small
 * card into the grid table or a full, small and micro view into their panels. The handlers write
 * control values back to PlayerPrefsX, and the full view anchors damage effects and avatar
 * capture.
 */
using System.IO;
using System.Linq;
using System;
using Handelabra.Sentinels.Engine.Controller;
using Handelabra.Sentinels.Engine.Model;
using UnityEngine;
using Handelabra.Sentinels;

namespace Handelabra.Sentinels.View
{
	public class CardTestingViewController : MonoBehaviour
	{
		public UIPanel parentPanel;
		public UIPanel smallParentPanel;
		public UIPanel microParentPanel;
		public UIInput identifierInput;
		public UISlider scaleSlider;
		public UIToggle smallCardGridToggle;
		public UIToggle flippedToggle;
		public UIToggle foilToggle;
		public UICardLocationTable smallCardTable;
		public UISprite backgroundSprite;
		public Camera activeCamera;

		public UICardPrefabs CardPrefabs;

		/// <summary>
		/// NonSerialized keeps Unity from storing these fields in the scene, so each run starts
		/// with no controller and no card views.
		/// </summary>
		[NonSerialized]
		private GameController GameController;

		[NonSerialized]
		private GameObject fullCardObject = null;

		[NonSerialized]
		private GameObject smallCardObject = null;

		[NonSerialized]
		private GameObject microCardObject = null;

		/// <summary>
		/// The effect playing on the full card; ShowDamageEffect replaces it.
		/// </summary>
		private UIDamageEffect activeEffect;
		/// <summary>
		/// Cleared by SuperCapture; while false, CreateCard outside grid mode builds only the small
		/// and micro views.
		/// </summary>
		private bool _showFullCard = true;

		/// <summary>
		/// Shared by both random-pick methods.
		/// </summary>
		private System.Random _rng = new System.Random();

		void Awake()
		{
			UICardViewFactory.CardPrefabs = CardPrefabs;
		}

		// Use this for initialization
		void Start () {
            // Union drops names that appear in more than one list, so each deck is added once.
            var allnames = DeckDefinition.AvailableHeroes.Union(DeckDefinition.AvailableVillains).Union(DeckDefinition.AvailableEnvironments).Union(DeckDefinition.AvailableVillainTeamMembers);

            // A game containing every deck, so any identifier can be looked up.
            Game game = new Game(allnames);
			GameController = new GameController(game);

		    if (PlayerPrefsX.HasKey("CardTestingScale") && scaleSlider != null)
		    {
		        scaleSlider.value = PlayerPrefsX.GetFloat("CardTestingScale");
		    }

		    // Flip and foil are restored before the identifier below, because CreateCard reads
		    // both toggles when it rebuilds the saved card.
		    if (PlayerPrefsX.HasKey("CardTestingFlipped"))
		    {
				flippedToggle.value = PlayerPrefsX.GetBool("CardTestingFlipped");
		    }

			if (PlayerPrefsX.HasKey("CardTestingFoil"))
			{
				foilToggle.value = PlayerPrefsX.GetBool("CardTestingFoil");
			}

            if (PlayerPrefsX.HasKey("CardTestingIdentifier") && identifierInput != null)
            {
                identifierInput.value = PlayerPrefsX.GetString("CardTestingIdentifier");
                CreateCard();
            }
		}

		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// Destroys only the views held in the three fields and clears each reference; grid cards
		/// are not held here and stay in place.
		/// </summary>
		private void DestroyCard()
		{
			if (fullCardObject != null)
			{
				UICardViewFactory.DestroyCardView(fullCardObject.GetComponent<UICardView>());
				fullCardObject = null;
			}

			if (smallCardObject != null)
			{
				UICardViewFactory.DestroyCardView(smallCardObject.GetComponent<UICardView>());
				smallCardObject = null;
			}

			if (microCardObject != null)
			{
				UICardViewFactory.DestroyCardView(microCardObject.GetComponent<UICardView>());
				microCardObject = null;
			}
		}

		public void RandomCard()
		{
			// Leaves out the card already shown, so the pick always has a different identifier,
			// then displays it through CreateCard.
			var card = GameController.GetAllCards().Where(c => c.Identifier != identifierInput.value).TakeRandom(1, _rng).First();
			identifierInput.value = card.Identifier;
			CreateCard();
		}

        public void RandomCharacterCard()
        {
            // Same pick, limited to character cards.
            var card = GameController.GetAllCards().Where(c => c.IsCharacter && c.Identifier != identifierInput.value).TakeRandom(1, _rng).First();
            identifierInput.value = card.Identifier;
            CreateCard();
        }

		public void CreateCard()
		{
			// Old views are removed first, so outside the grid at most one full, one small and one
			// micro view exist.
			DestroyCard();

		    var identifier = identifierInput.value;
            Debug.Log("Creating card " + identifier);
			if (identifier == null)
			{
				Debug.LogError("Identifier is null!");
				return;
			}

			// Regular cards are searched first, and the first match wins if identifiers repeat.
			var model = GameController.Game.GetAllCards().Where(c => c.Identifier == identifier).FirstOrDefault();
			// maybe it's a promo card
			if (model == null)
			{
				// The first promo definition whose PromoIdentifier matches becomes a new Card
				// placed in that turn taker's play area.
				foreach (var turnTaker in GameController.Game.TurnTakers)
				{
					var promo = turnTaker.DeckDefinition.PromoCardDefinitions.Where(d => d.PromoIdentifier == identifier).FirstOrDefault();
					if (promo != null)
					{
				        model = new Card(promo, turnTaker, 0);
						model.Location = turnTaker.PlayArea;
						break;
					}
				}

				if (model == null)
				{
					Debug.LogError("Could not find card!");
					return;
				}
            }

			// Foil and flip are set on the model before any view is built, so every view made
			// below shows them.
			model.IsFoilVersion = foilToggle.value;

			// A flipped hero character loses its target through RemoveTarget and is not rotated;
			// any other flipped character sets this flag, which rotates the full view 180 degrees
			// around Y.
			bool flipped = false;
	        if (model.IsCharacter)
	        {
				model.SetFlipped(flippedToggle.value);

				if (flippedToggle.value && model.IsHero)
				{
					model.RemoveTarget();
				}
				else
				{
					flipped = flippedToggle.value;
				}
	        }

			// Saved only after a card is found; failed lookups return above and keep the
			// previously saved identifier.
			PlayerPrefsX.SetString("CardTestingIdentifier", identifierInput.value);

	        if (smallCardGridToggle.value)
	        {
				// This local shadows the smallCardObject field, so grid cards are not tracked and
				// DestroyCard leaves them; they accumulate in the table, and repositionNow asks it
				// to lay them out again.
				var smallCardObject = UICardViewFactory.CreateCard(model, UICardViewFactory.CardType.SmallCard, smallCardTable.gameObject, false, true);
			    Debug.Log("Object is active: " + smallCardObject.activeSelf + " in hierarchy: " + smallCardObject.activeInHierarchy);
			    // RemoveOnClick is given the card's own transform as its object to remove.
			    var removeOnClick = smallCardObject.AddMissingComponent<RemoveOnClick>();
			    removeOnClick.objectToRemove = smallCardObject.transform;
				smallCardTable.repositionNow = true;
	        }
	        else
	        {
				if (_showFullCard)
				{
					var fullDragAndDrop = parentPanel.GetComponent<UIDepthManagedDragDropContainer>();
                    fullDragAndDrop.topDepth = 0;

					fullCardObject = UICardViewFactory.CreateCard(model, UICardViewFactory.CardType.FullCard, parentPanel.gameObject, false, true);
					var cardView = fullCardObject.GetComponent<UICardView>();
					cardView.AllowToggleHPDisplay = true;

					fullDragAndDrop.AddDepthManagedItemToTop(fullCardObject);

					if (flipped)
						cardView.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);

					// Called after the rotation so ScaleChanged sees the 180-degree turn and
					// mirrors the x scale.
					ScaleChanged();
				}

				smallCardObject = UICardViewFactory.CreateCard(model, UICardViewFactory.CardType.SmallCard, smallParentPanel.gameObject, false, true);
				microCardObject = UICardViewFactory.CreateCard(model, UICardViewFactory.CardType.MicroCard, microParentPanel.gameObject, false, true);
			}
		}

		public void ScaleChanged()
		{
			var value = scaleSlider.value;

            if (fullCardObject != null)
            {
                // A full view rotated 180 degrees around Y gets a negative x scale: slider 0.8
                // gives (-0.8, 0.8, 1), and (0.8, 0.8, 1) when unrotated. The value is saved even
                // with no full card.
                float flipVal = fullCardObject.transform.localRotation == Quaternion.AngleAxis(180, Vector3.up) ? -1 : 1;
                fullCardObject.transform.localScale = new Vector3(value * flipVal, value, 1);
            }

			PlayerPrefsX.SetFloat("CardTestingScale", value);
		}

		public void FlippedChanged()
		{
			PlayerPrefsX.SetBool("CardTestingFlipped", flippedToggle.value);
		}

		public void FoilChanged()
		{
			PlayerPrefsX.SetBool("CardTestingFoil", foilToggle.value);
		}

		public void ShowDamageEffect(GameObject damageEffectPrefab)
		{
            // Requires a full card view, since the new effect is added as its child; the previous
            // effect's object is deactivated first.
            if (activeEffect != null)
            {
                activeEffect.gameObject.SetActive(false);
                UnityEngine.Object.DestroyObject(activeEffect);
            }

			var damageEffectObject = fullCardObject.AddChild(damageEffectPrefab);
			damageEffectObject.SetActive(true);
			activeEffect = damageEffectObject.GetComponent<UIDamageEffect>();
			StartCoroutine(activeEffect.Play(false));
		}

		/// <summary>
		/// Renders activeCamera into a screen-sized RenderTexture, reads a 128 by 128 square
		/// starting at the full card texture's screen position, and writes it as a quality-50 JPEG
		/// under persistentDataPath, replacing any earlier file of that name.
		/// </summary>
		public void TestAvatarCapture()
		{
			if (fullCardObject != null)
			{
				UICardView cardView = fullCardObject.GetComponent<UICardView>();

				string filename = "AvatarTest.jpg";
				string path = Application.persistentDataPath + "/" + filename;
				UITexture tex = cardView.FullCardTexture;

				int width = 128;
				int height = width;

				Vector3 position = tex.anchorCamera.WorldToScreenPoint(tex.transform.position);
				float bottomLeftX = position.x;
				float bottomLeftY = position.y;
				Debug.Log("Position is " + position);
				RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
				activeCamera.targetTexture = rt;
				Texture2D screenShot = new Texture2D(height, height, TextureFormat.RGB24, false);
				activeCamera.Render();
				// ReadPixels reads from RenderTexture.active, so rt must be active here; afterward
				// the camera target and the active texture are reset and rt is destroyed.
				RenderTexture.active = rt;
				screenShot.ReadPixels(new Rect(bottomLeftX, bottomLeftY, width, width), 0, 0);  // Crop
				activeCamera.targetTexture = null;
				RenderTexture.active = null;
				UnityEngine.Object.Destroy(rt);
				byte[] bytes = screenShot.EncodeToJPG(50);
				File.WriteAllBytes(path, bytes);
				Debug.Log(string.Format("Took screenshot to: {0}", path));
			}
		}

		public void SuperCapture()
		{
			// Only the field initializer sets this to true, so once it is called, full views are
			// not built again for the life of this component.
			_showFullCard = false;
		}
	}
}
