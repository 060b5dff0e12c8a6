/*
 * Describes an item with localized name and description texts, a cost, an avatar sprite on a child
 * named "SprtAvatar" and two stock counts. Stock is the owned amount and CurrentInStock the amount
 * usable in battle, capped by MaxStockInBattle. InitializeItem fills both from BaseStock when
 * needed.
 */
using System.Text;
using UnityEngine;

public class BaseItem : MonoBehaviour {

	public enum ItemTypes {
		SkillScroll,
		AllyWeapon,
		EnemyWeapon,
		SupportItem,
		QuestScroll,
		Diamond,
		NinjaCharacter,
		Coin,
		Generic,
	}

	public enum ItemEffectTypes {
		Damage,
		Increase
	}

	public enum CostUnits {
		Coin,
		Diamond
	}

	public int Rate;
	public int UnlockLevel;
	public string NameKey = "null";
	public string DescriptionKey = "null";
	public ItemEffectTypes ItemEffectType = ItemEffectTypes.Increase;
	public ItemTypes ItemType = ItemTypes.AllyWeapon;
	public CostUnits CostUnit = CostUnits.Coin;
	public int Cost;

	public int BaseStock = 0;
	public int MaxStockInBattle = 0; // 0 is unlimited

	protected int mStock;
	protected int currentInStock;

	UISprite mAvatar;
	bool mPlayerOwned;

	public bool Tradable = true;

	public string Name {
		get {
			// Rate adds that many star symbols after one space: Rate 3 gives the name, a space and
			// three stars, while 0 or less gives the bare name.
			if (Rate > 0) {
				StringBuilder starComposer = new StringBuilder(" ");
				for (int i = 0; i < Rate; i++) {
					starComposer.Append (LanguageManager.Instance.GetTextValue("symbol.star"));
				}

				return LanguageManager.Instance.GetTextValue (NameKey) + starComposer.ToString();
			} else {
				return LanguageManager.Instance.GetTextValue (NameKey);
			}
		}
	}

	public string Description {
		get {
			return LanguageManager.Instance.GetTextValue (DescriptionKey);
		}
	}

	public UISprite Avatar {
		get {
			// The child is searched for again on every get; if it is absent, the value last given
			// to the setter is returned.
			if (Util.utilizer.FindChildByName (transform, "SprtAvatar") != null) {
				mAvatar = Util.utilizer.FindChildByName (transform, "SprtAvatar").GetComponent<UISprite>();
			}
			return mAvatar;
		}
		set {
			mAvatar = value;
			if (Util.utilizer.FindChildByName (transform, "SprtAvatar") != null) {
				// Only the atlas and sprite name are copied onto the child's existing sprite.
				Util.utilizer.FindChildByName (transform, "SprtAvatar").GetComponent<UISprite>().atlas = value.atlas;
				Util.utilizer.FindChildByName (transform, "SprtAvatar").GetComponent<UISprite>().spriteName = value.spriteName;
			}
		}
	}

	public int Stock {
		get { return mStock; }
		set { mStock = value; }
	}

	public int CurrentInStock {
		get { return currentInStock; }
		set {
			// A value above the cap becomes the smaller of Stock and the cap: with
			// MaxStockInBattle 3, asking for 5 gives 3 when Stock is 5 and 2 when Stock is 2.
			// Values at or below the cap are kept as given.
			if (MaxStockInBattle > 0) {
				if (value > MaxStockInBattle) {
					if (Stock < MaxStockInBattle) {
						currentInStock = Stock;
					} else {
						currentInStock = MaxStockInBattle;
					}
				} else {
					currentInStock = value;
				}
			} else {
				currentInStock = value;
			}
		}
	}

	public bool PlayerOwned {
		get { return mPlayerOwned; }
		set { mPlayerOwned = value; }
	}

	public void InitializeItem () {
		// A zero Stock counts as unset and is taken from BaseStock; the assignment below then
		// passes through the battle cap.
		if (Stock == 0) {
			Stock = BaseStock;
		} 

		CurrentInStock = Stock;
	}
}
