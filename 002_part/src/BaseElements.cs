using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

//<Here usually are common bases used commonly/frequently in different actions; e.g. "SimpleWeapon" used in Stage and "SimpleWeapon" used in Entry

public class SimpleWeapon : MonoBehaviour {
	public UISprite SprtAvatar;
	public UILabel TxtLevel;
	
	public TinyWeapon WeaponSource; //<redirect back 
	
	//<just like the others, to setup and display status
	public void Setup(TinyWeapon weapon) {
		// The source is kept so the displayed item can be traced back to its data.
		WeaponSource = weapon;
		SprtAvatar.spriteName = weapon.AvatarName;
		SprtAvatar.MakePixelPerfect();
		TxtLevel.text = weapon.Level.ToString();
	}
}

public class TinyWeapon {
	public string AvatarName;
	public int Level;
	/// <summary>
	/// Only the name is an XML attribute; the other fields serialize as child elements.
	/// </summary>
	[XmlAttribute("name")]
	public string Name;
	public int BaseDamage;
	public float DamageGrowthFactor;
	public int BaseStock;
	public float RecoveryRate;
}

[XmlRoot("WeaponCollection")]
public class WeaponCollectionXML {
	/// <summary>
	/// The file has a "Weapons" element holding one "Weapon" element per entry.
	/// </summary>
	[XmlArray("Weapons")]
	[XmlArrayItem("Weapon")]
	public TinyWeapon[] Weapons = new TinyWeapon[] { }; //<List of data that contains every specifications of every weapon, to <Serialize> to local
	
	//<write/save method
	public void Save(string path) {
		var serializer = new XmlSerializer(typeof(WeaponCollectionXML));
		try {
			// FileMode.Create overwrites an existing file.
			using (var stream = new FileStream(path, FileMode.Create))
			{
				serializer.Serialize(stream, this);
			}
		} catch (System.IO.FileNotFoundException) {
			Util.utilizer.ShowNotice ("File not found");
	    }
	}
	
	//<read/load method
	public static WeaponCollectionXML Load(string path) {
		var serializer = new XmlSerializer(typeof(WeaponCollectionXML));
		try {
			using (var stream = new FileStream(path, FileMode.Open))
			{
				// Yields null if the root does not deserialize as this type.
				return serializer.Deserialize(stream) as WeaponCollectionXML;
			}
		} catch (FileNotFoundException) {
			Util.utilizer.ShowNotice ("File not found");
			// Callers must handle null when the file is absent.
			return null;
	    }
	}

	public void Add(object o) {
	}
}
