/*
 * Holds an integer type code that starts at -1, readable through a property and serializable as a
 * "type" dictionary entry or JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using Mapbox.Json;
using Mapbox.Json.Linq;

public class BaseLocationContent
{
	public int type = -1;
	public BaseLocationContent()
	{

	}
	public int contentType
	{
		get { return type; }
		set { type = value; }
	}
	/// <summary>
	/// Subclasses can override this to add entries to the dictionary.
	/// </summary>
	public virtual Dictionary<string, object> toMap()
	{
		var output = new Dictionary<string, object>();
		output.Add("type", type);
		return output;
	}

	public override string ToString()
	{
		return JsonUtility.ToJson(this);
	}
}
