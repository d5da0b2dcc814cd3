/*
 * Dictionary from Chip to Connection whose indexer setter ignores null, so assigning null through
 * it leaves any existing entry unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConnectionDictionary : Dictionary<Chip, Connection> 
{
	public ConnectionDictionary() : base() 
	{
		
	}
	public new Connection this[Chip index]
	{
		get 
		{
			return base[index];
		}
		set 
		{ 
			if (value != null) 
			{
				base[index] = value;
			}
		}
	}
}
