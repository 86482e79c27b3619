// Stand-in for NGUI's UISprite, UIAtlas and UISpriteData (NGUI is not available here). A sprite
// keeps its atlas, sprite name and fill amount; an atlas answers the sprites it lists (a blank
// atlas lists none). A sprite built from scene or prefab data that names no atlas stands for one whose
// atlas is missing art: it gets a blank atlas.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width = 0;
	public int height = 0;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	/// <summary>The sprites this atlas holds.</summary>
	public List<UISpriteData> spriteList
	{
		get
		{
			if (mSprites == null) mSprites = new List<UISpriteData>();
			return mSprites;
		}
		set { mSprites = value; }
	}

	/// <summary>The sprite with that name, or null when the atlas has none.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		List<UISpriteData> list = spriteList;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].name == name) return list[i];
		return null;
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] float mFillAmount = 1f;
	bool mAtlasGiven;

	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null && !mAtlasGiven && m_fromData)
				mAtlas = UnityEngine.StandIn.Runtime.BuildPrefab(name, typeof(UIAtlas)).GetComponent<UIAtlas>();
			return mAtlas;
		}
		set
		{
			mAtlasGiven = true;
			if (mAtlas == value) return;
			mAtlas = value;
			MarkAsChanged();
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			string v = value ?? string.Empty;
			if (mSpriteName == v) return;
			mSpriteName = v;
			MarkAsChanged();
		}
	}

	/// <summary>How much of a filled sprite shows, 0 .. 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount == v) return;
			mFillAmount = v;
			MarkAsChanged();
		}
	}

	/// <summary>Sizes the sprite to its atlas entry when the atlas has one.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData sp = (mAtlas != null) ? mAtlas.GetSprite(mSpriteName) : null;
		if (sp != null && sp.width > 0 && sp.height > 0) SetSize(sp.width, sp.height);
	}
}
