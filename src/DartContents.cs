/*
 * Defines the JSON model for the dart shop and for built darts. ShopContents is the root and holds
 * four lists of packs. Each pack (DartStyleContents) holds series, and each series holds
 * individual DartContents items. JsonProperty maps short keys to fields; each mapping applies only
 * within its own class, so the same letter means different things in different classes. Fields
 * marked JsonIgnore carry runtime-only state such as a loaded Material or a collapsed UI flag.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Describes one assembled dart as four part records, one each for barrel, flight, stem and point.
/// </summary>
public class DartConstruction
{
	[JsonProperty("b")]
	public DartStructure barrel;
	[JsonProperty("f")]
	public DartStructure flight;
	[JsonProperty("s")]
	public DartStructure stem;
	[JsonProperty("p")]
	public DartStructure point;
}

/// <summary>
/// Marked Serializable so Unity can also store it in inspector and asset data, alongside its JSON
/// form.
/// </summary>
[System.Serializable]
public class DartStructure
{
	[JsonProperty("u")]
	public string unique_id;
	[JsonProperty("m")]
	public string mesh;
	[JsonProperty("t")]
	public string texture;
	[JsonProperty("n")]
	public string normal;
	[JsonProperty("c")]
	public string[] colours;
	[JsonProperty("cs")]
	public float cubestrength;
	[JsonProperty("tc")]
	public bool tricolor;
	[JsonProperty("s")]
	public float shine;
	[JsonProperty("b")]
	public float brightness;
	[JsonProperty("p")]
	public int price;
	[JsonProperty("e")]
	public string extras;
}

/// <summary>
/// When lock_type is Level, lock_target is read as a player level; AwardsManager relies on this for
/// styles and series.
/// </summary>
public class DartContents
{
	[JsonIgnore]
	public Material Material;

	[JsonProperty("pn")]
	public string prefabName;
	[JsonProperty("sd")]
	public bool style_default;
	[JsonProperty("u")]
	public string unique_id;
	[JsonProperty("na")]
	public string name;
	[JsonProperty("t")]
	public string texture;
	[JsonProperty("n")]
	public string normal;
	[JsonProperty("m")]
	public string mesh;
	[JsonProperty("tc")]
	public bool triColor;
	[JsonProperty("s")]
	public float shine;
	[JsonProperty("b")]
	public float brightness;
	[JsonProperty("cs")]
	public float cubestrength;
	[JsonProperty("p")]
	public int price;
	[JsonProperty("ty")]
	public DartLockType lock_type;
	[JsonProperty("ta")]
	public int lock_target;
	[JsonProperty("sh")]
	public DartShapeEnum dart_shape;

	[JsonProperty("sp")]
	public List<string> sprites;
	[JsonProperty("c")]
	public List<string> colours;

	/// <summary>
	/// Has no JsonProperty, so Newtonsoft reads and writes it under its own field name, "extras".
	/// </summary>
	public string extras;

	public DartContents() { }

	/// <summary>
	/// Copies field by field. Sprites and colours go into new lists, so changing the copy's lists
	/// leaves the source untouched. prefabName, style_default, dart_shape and Material are not
	/// copied and keep their defaults.
	/// </summary>
	public DartContents(DartContents previousContents) {
		unique_id = previousContents.unique_id;
		name = previousContents.name;
		texture = previousContents.texture;
		normal = previousContents.normal;
		mesh = previousContents.mesh;
		triColor = previousContents.triColor;
		shine = previousContents.shine;
		brightness = previousContents.brightness;
		cubestrength = previousContents.cubestrength;
		price = previousContents.price;

		lock_type = previousContents.lock_type;
		lock_target = previousContents.lock_target;
		extras = previousContents.extras;

		if (previousContents.sprites != null) {
			sprites = new List<string>();
			foreach (string s in previousContents.sprites) {
				sprites.Add(s);
			}
		}

		if (previousContents.colours != null) {
			colours = new List<string> ();
			foreach (string c in previousContents.colours) {
				colours.Add (c);
			}
		}
	}

	/// <summary>
	/// Builds a multi-line dump for logging. Sprites and colours are numbered from 1, and each
	/// counter restarts for its own list.
	/// </summary>
	public override string ToString()
	{
		StringBuilder result = new StringBuilder ();
		result.AppendFormat ("Texture: {0}\n", texture);
		result.AppendFormat ("Normal: {0}\n", normal);
		result.AppendFormat ("CubeStrength: {0}\n", cubestrength);
		result.AppendFormat ("Mesh: {0}\n", mesh);
		result.AppendFormat ("TriColour: {0}\n", triColor);
		result.AppendFormat ("Shine: {0}\n", shine);
		result.AppendFormat ("Brightness: {0}\n", brightness);
		result.AppendFormat ("Extras: {0}\n", extras);

		int count = 0;

		if (sprites != null) {
			foreach (string sprite in sprites) {
				count++;
				result.AppendFormat ("Sprite_{0}: {1}\n", count, sprite);
			}
		}

		count = 0;
		if (colours != null) {
			foreach (string colour in colours) {
				count++;
				result.AppendFormat ("Color_{0}: {1}\n", count, colour);
			}
		}

		return result.ToString ();
	}
}

public class DartSeriesContents
{
	[JsonProperty("u")]
	public string unique_id;
	[JsonProperty("sn")]
	public string series_name;
	[JsonProperty("ty")]
	public DartLockType lock_type;
	[JsonProperty("ta")]
	public int lock_target;
	/// <summary>
	/// Runtime UI state only; never written to or read from JSON.
	/// </summary>
	[JsonIgnore]
	public bool collapsed;

	[JsonProperty("d")]
	public List<DartContents> darts;
}
public class DartStyleContents
{
	[JsonIgnore]
	public bool collapsed;

	[JsonProperty("u")]
	public string unique_id;
	[JsonProperty("pt")]
	public string pack_title;
	[JsonProperty("pi")]
	public string pack_image;
	[JsonProperty("ty")]
	public DartLockType lock_type;
	[JsonProperty("ta")]
	public int lock_target;
	[JsonProperty("si")]
	public int default_series_index;
	[JsonProperty("ii")]
	public int default_item_index;
	[JsonProperty("sh")]
	public DartShapeEnum dart_shape;
	[JsonProperty("s")]
	public List<DartSeriesContents> series;
}
/// <summary>
/// Adds no members, so it behaves exactly like DartContents.
/// </summary>
public class PointDartContents : DartContents
{
	public PointDartContents() { }
}
/// <summary>
/// AwardsManager deserializes this from Utils.GetShop at startup to find level-locked rewards.
/// </summary>
public class ShopContents
{
	[JsonProperty("f")]
	public List<DartStyleContents> flight_packs;
	[JsonProperty("s")]
	public List<DartStyleContents> stem_packs;
	[JsonProperty("b")]
	public List<DartStyleContents> barrel_packs;
	[JsonProperty("p")]
	public List<DartStyleContents> point_packs;
}
