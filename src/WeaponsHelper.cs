/*
 * Static helpers that turn weapon and part configuration into scene objects. They map part types
 * to names and attach-point names, load weapon and part prefabs from Resources, and assemble a
 * weapon with its saved parts. createWeaponInstanceObject drives that flow, reading weapon and
 * part records from Config and installed part IDs from SaveManager, and parenting each part under
 * its dummy transform. setPartForWeaponInstance edits the saved part list by swapping parts of the
 * same type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponsHelper : ScriptableObject
{
	private static Dictionary<string, int> s_lookup;
	static private string WEAPON_ASSET_PREFIX = "Weapon/";
	static private string WEAPONPART_ASSET_PREFIX   = "WeaponPart/prefabs/";
	
	static public string	m_nonePartName= "none";
	/// <summary>
	/// Values 0 to 6 double as loop indexes in stringToPartType and PARTS_COUNT is the bound, so a
	/// new type must sit below it and get strings in both switch methods.
	/// </summary>
	public enum EPartType
	{
	    NONE			= -1,
		SCOPE 			= 0,
		CLIP 			= 1,
		UNDERBARREL 	= 2,
		BUTTSTOCK 		= 3,
		LASER_POINTER 	= 4,
		SILENCER 		= 5,
		POD				= 6,
		
		PARTS_COUNT		= 7
    };
	

	public static EPartType stringToPartType(string strType)
	{
		// Inverts partTypeToString by trying each real type, e.g. "LaserPointer" matches index 4.
		// The match is case-sensitive; "None", unknown text and null all return NONE.
		for(int i=0;i<(int)EPartType.PARTS_COUNT;i++)
		{
			if (partTypeToString((EPartType)i).Equals(strType))
			{
				return (EPartType)i;
			}
		}
		return EPartType.NONE;
	}

	public static string partTypeToString( EPartType type )
	{
		switch(type)
		{
		case EPartType.SCOPE:
			return "Scope";
		case EPartType.CLIP:
			return "Clip";
		case EPartType.UNDERBARREL:
			return "Underbarrel";
		case EPartType.BUTTSTOCK:
			return "Buttstock";
		case EPartType.LASER_POINTER:
			return "LaserPointer";
		case EPartType.SILENCER:
			return "Silencer";
		case EPartType.POD:
			return "Pod";
		case EPartType.NONE:
			return "None";		
			
		}
		// Reached only for values outside the listed cases, such as PARTS_COUNT.
		return null;
	}	
	
	public static WeaponParameters.WeaponType WeaponTypeFromString(string str)
	{    
		// Matching ignores case and unknown text maps to Gun; a null argument throws at ToLower.
		switch(str.ToLower())
		{
			case "gun"	      		:	return WeaponParameters.WeaponType.Gun;
			case "lts"       		:	return WeaponParameters.WeaponType.LTS;
			case "launcher"   	    :	return WeaponParameters.WeaponType.Launcher;
			case "shotgun"  		:	return WeaponParameters.WeaponType.Shotgun;
			case "sniperrifle"		:	return WeaponParameters.WeaponType.SniperRifle;
			default					:	return WeaponParameters.WeaponType.Gun;
		}
	}
	
    public static string getPartDummyName(EPartType type)
	{
	    switch(type)
	    {
		case EPartType.SCOPE : 		    return "dummy_scope";
		case EPartType.CLIP : 	   		return "dummy_clip";
		case EPartType.UNDERBARREL : 	return "dummy_underbarrel";
		case EPartType.BUTTSTOCK : 		return "dummy_buttstock";
		case EPartType.LASER_POINTER : 	return "dummy_laserPointer";
		case EPartType.SILENCER : 		return "dummy_silencer";
		case EPartType.POD :	 		return "dummy_pod";
		case EPartType.NONE:			return "none";
		}
		// A null result makes createWeaponInstanceObject skip the part.
		return null;
	}



//Объекты



	public static GameObject createWeaponObject(string weaponId)
	{
		CfgWeaponItem weapon = Config.weaponsCollection.GetItemByID(weaponId);
		if (weapon != null)
		{
			var weaponAssetName = weapon.assetFilename;
			if (weaponAssetName != null)
			{
				UnityEngine.Object res = Resources.Load(WEAPON_ASSET_PREFIX + weaponAssetName);
			    // The ID is written onto the loaded prefab's WeaponBehaviour before cloning, so
			    // the new instance starts with that value; a prefab without that component throws
			    // here.
			    if(res)
					{
						(res as GameObject).GetComponent<WeaponBehaviour>().m_weaponItemID = weaponId;
						return GameObject.Instantiate(res) as GameObject;
					}
				Debug.Log("WeaponsHelper::getPartObjectInstance Weapon's Asset " + "\""+weaponAssetName + "\"" + " not found");

			}
			else
			{
				Debug.Log("WeaponsHelper::getPartObjectInstance Incorrect asset name for weaponId " + "\""+weaponId + "\"" + " not found");
			}
		}
		else
		{
			Debug.Log("WeaponsHelper::getWeaponObjectInstance Weapon object " + "\""+weaponId + "\"" + " not found");
		}
		
		return null;
	}

	public static GameObject createPartObject(string partId)
	{
		// A null asset name means the part ID is unknown, so nothing is loaded.
		string partAssetName = Config.weaponsPartsCollection.GetAssetNameByID(partId);
		if (partAssetName != null)
		{
			UnityEngine.Object res = Resources.Load(WEAPONPART_ASSET_PREFIX + partAssetName);
		    if(res != null)  return GameObject.Instantiate(res) as GameObject;
			Debug.Log("WeaponsHelper::getPartObjectInstance Part's Asset " + "\""+partAssetName + "\"" + " not found");
		}
		else
		{
		    Debug.Log("WeaponsHelper::getPartObjectInstance Part object " + "\""+partId + "\"" + " not found");
		}
		
		return null;
	}

	public static WeaponPartItem[] getPartsByType(string weaponId, EPartType type)
	{
		// Returns null rather than an empty array when config is missing, when the weapon or its
		// part list is unknown, or when no listed part has the requested type.
		if (Config.weaponsPartsCollection == null || Config.weaponsCollection == null)
		{
			return null;
		}
		
		CfgWeaponItem weapon = Config.weaponsCollection.GetItemByID(weaponId);
		
		if (weapon != null)
		{
			string[] partIds = weapon.parts;
			if (partIds != null)
			{
				List<WeaponPartItem> parts = new List<WeaponPartItem>();
				
				foreach (string id in partIds)
				{
					WeaponPartItem part = Config.weaponsPartsCollection.GetItemByID(id);
					if ((part != null) && (part.type == type))
					{
						parts.Add(part);
					}
				}
				
				if (parts.Count > 0)
				{
					return parts.ToArray();
				}
			}
		}
		
		return null;
	}

	public static GameObject createWeaponInstanceObject(string weaponId)
	{
		// If the weapon cannot be created, no parts are attached and null is returned.
		GameObject weaponObject = createWeaponObject(weaponId);
		
		//Загрузка установленных деталей
		string[] partIds = SaveManager.weaponInstances.getPartsIDsByWeaponID(weaponId);
		if ((weaponObject != null) && (partIds != null))
		{
			foreach (string id in partIds)
			{
				//Если обвесы пустые, то ничего не делать
				WeaponPartItem partCfg = Config.weaponsPartsCollection.GetItemByID(id);
				if (partCfg == null)
				{
					// Each numbered log marks a different skip: unknown part, part not listed for
					// this weapon, type without attach point, attach point missing from the model,
					// and prefab not loaded.
					Debug.Log("1");
					continue;
				}
				//Если обвес не принадлежит нашему оружию, то пропустить
				if (!Config.weaponsCollection.GetItemByID(weaponId).hasPart(id))
				{
					Debug.Log("2");
					continue;
				}
				//Получить название дамми
				string partDummyName = getPartDummyName(partCfg.type);
				if (partDummyName == null)
				{
					Debug.Log("3");
					continue;
				}

				// For example, a SCOPE part is placed under the child transform named
				// "dummy_scope".
				Transform t = Utils.FindTransform(weaponObject.transform, partDummyName);
				if (t == null)
				{
					Debug.Log("4");
					continue;
				}
				GameObject part = createPartObject(id);
				if (part == null)
				{
					Debug.Log("5");
					continue;
				}
				// Zero local position and identity rotation make the part take the attach point's
				// placement exactly.
				part.transform.parent = t;
				part.transform.localPosition = Vector3.zero;
				part.transform.localRotation = Quaternion.identity;
			}
		}
		
		// init runs only after all saved parts are attached, and it covers every
		// WeaponPartBehaviour under the weapon, including any already in the prefab.
		WeaponPartBehaviour[] partBehaviours = weaponObject != null ? weaponObject.GetComponentsInChildren<WeaponPartBehaviour>() : null;

		if (partBehaviours != null)
		{
			foreach (WeaponPartBehaviour partBehaviour in partBehaviours)
			{
				partBehaviour.init();
			}
		}
		
		return weaponObject;
	}
	
	public static void setPartForWeaponInstance(string weaponId, string partId)
	{
		WeaponInstanceItem weaponInstance = SaveManager.weaponInstances.GetItemByID(weaponId);
		WeaponPartItem newPart = Config.weaponsPartsCollection.GetItemByID(partId);
		
		// This only replaces parts: if either ID is unknown, or no installed part shares the new
		// part's type, the saved instance stays unchanged.
		if (weaponInstance != null && newPart != null)
		{
			string[] installedPartIds = weaponInstance.parts;
			if (installedPartIds != null)
			{
				foreach (string installedPartId in installedPartIds)
				{
					WeaponPartItem installedPart = Config.weaponsPartsCollection.GetItemByID(installedPartId);
					
					if (installedPart == null)
						continue;
					//Если тип детали новый присоединяемой, заменить в SaveManager.weaponInstances
					if (installedPart.type == newPart.type)
					{
						// Every installed part of the matching type is replaced, not only the
						// first.
						weaponInstance.replacePart(installedPart.ID, partId);
					}
				}
			}
			
		}
	}
	
}
