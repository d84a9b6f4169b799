/*
 * Builds a character's look on this GameObject from data tables. For each body part it takes the
 * chosen part name, which is an override if one is set and otherwise the public data of the
 * Beatnik component. It finds the named child meshes, resets their shared materials, sets textures
 * and shader values, gathers eye and mouth expression textures and narrows per-slider ranges.
 * Accessories then replace textures and ranges, a colour palette is pushed to the part meshes, and
 * sliders pose the Animator. Setters re-apply at once unless a batch is open, and a countdown buff
 * drives a coroutine that blends override sliders.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BeatnikBuilder : MonoBehaviour
{
	/// <summary>
	/// Cached sibling component. Rebuild fetches it again, and GetPublicData and GetPrivateData
	/// fetch it lazily, so public calls made before Start still find it.
	/// </summary>
	Beatnik beatnik;
	Animator animator;
	/// <summary>
	/// Raised at the end of every ApplyBodyParts, with null event args.
	/// </summary>
	public event DefaultHandler OnRebuild;
	
	/// <summary>
	/// CreateMaterials picks the base shared material for each part mesh: bodyMat for the body,
	/// eyeMat for the eyes, legMat for the legs and mainMat for any other part.
	/// </summary>
	public Material mainMat;
	public Material bodyMat;
	public Material legMat;
	public Material eyeMat;
	/// <summary>
	/// The hat, glasses and shoe materials replace the base material on their meshes only while
	/// that accessory is worn.
	/// </summary>
	public Material hatMat;
	public Material glassesMat;
	public Material shoeMat;
	
    /// <summary>
    /// Used both to read the buff's remaining time from local save data and to match the countdown
    /// timer events.
    /// </summary>
    private const string kRandomSlidersBuffName = "random_sliders_buff";

	/// <summary>
	/// All setup is skipped when DataMgr is absent. If the buff is active and this is the player's
	/// character, the stored random sliders become overrides before the first Rebuild, so the first
	/// build already shows them.
	/// </summary>
	void Start()
	{
		beatnik = GetComponent<Beatnik>();
		if (DataMgr.Instance)
		{
			CreateMaterials();

            if (SaveData.Instance)
            {
                // A remaining buff time above zero counts as active.
                bool randomSlidersBuffActive = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kRandomSlidersBuffName) > 0;
                if (randomSlidersBuffActive && beatnik.IsPlayerBeatnik())
                {
                    LoadRandomSliders();
                }
            }

            // Only the player's character listens to the buff timer. OnDestroy unsubscribes under
            // the same condition.
            if (TimeMgr.Instance && beatnik.IsPlayerBeatnik())
            {
                TimeMgr.Instance.OnCountdownTimerStarted += new TimeMgr.TimerCompleteHandler(Instance_OnCountdownTimerStarted);
                TimeMgr.Instance.OnCountdownTimerComplete += new TimeMgr.TimerCompleteHandler(Instance_OnCountdownTimerComplete);
            }

			Rebuild();
			// The data subscription is added after the first Rebuild, so a data update can only
			// trigger later rebuilds.
			DataMgr.Instance.OnDataUpdated += new DefaultHandler(Instance_OnDataUpdated);
		}
		// This is independent of DataMgr: textures loaded over the air trigger a rebuild whenever
		// DataMgr exists at that moment.
		if (OTAAssetMgr.Instance != null)
		{
			OTAAssetMgr.Instance.OnLoadComplete += new DefaultHandler(Instance_OnLoadComplete);
		}
	}

	/// <summary>
	/// A new delegate over the same method compares equal to the one added in Start, so each -=
	/// removes that earlier subscription.
	/// </summary>
	void OnDestroy()
	{
		if (DataMgr.Instance)
		{
			DataMgr.Instance.OnDataUpdated -= new DefaultHandler(Instance_OnDataUpdated);
		}

        if (TimeMgr.Instance && beatnik.IsPlayerBeatnik())
        {
            TimeMgr.Instance.OnCountdownTimerStarted -= new TimeMgr.TimerCompleteHandler(Instance_OnCountdownTimerStarted);
            TimeMgr.Instance.OnCountdownTimerComplete -= new TimeMgr.TimerCompleteHandler(Instance_OnCountdownTimerComplete);
        }

        if (OTAAssetMgr.Instance != null)
		{
			OTAAssetMgr.Instance.OnLoadComplete -= new DefaultHandler(Instance_OnLoadComplete);
		}
	}

	/// <summary>
	/// True while LerpToSliders runs. If the coroutine is stopped before its end, for example when
	/// the GameObject is deactivated, the flag stays true and OnEnable settles the sliders.
	/// </summary>
	private bool runningRandomSliderCoroutine = false;


	void OnEnable()
	{
		if (DataMgr.Instance)
		{
		    // Finishes an interrupted blend. While the buff is still active the stored random
		    // values are restored as overrides; otherwise the overrides are dropped, which also
		    // rebuilds when no batch is open.
		    if (runningRandomSliderCoroutine)
		    {
		        bool randomSlidersBuffActive = SaveData.Instance.GetPrivateData().GetLocalData().GetBuffTime(kRandomSlidersBuffName) > 0;
		        if (randomSlidersBuffActive)
                {
                    LoadRandomSliders();
                }
                else
		        {
		            ClearOverrideSliders();
		        }
				
				runningRandomSliderCoroutine = false;
		    }
            Rebuild();
        }
	}

	/// <summary>
	/// Rebuilds on every data update, so edits made elsewhere to the public data show up here.
	/// </summary>
	void Instance_OnDataUpdated(object sender, EventArgs e)
	{
		if (DataMgr.Instance)
		{
			Rebuild();
		}
	}

	/// <summary>
	/// GetTexture returns null until the asset manager is done, so this rebuild fills in the
	/// textures that were missing on earlier passes.
	/// </summary>
	void Instance_OnLoadComplete(object sender, EventArgs e)
	{
		if (DataMgr.Instance)
		{
			Rebuild();
		}
	}

	/// <summary>
	/// Components are fetched again because this public method can be called before Start has run.
	/// </summary>
	public void Rebuild()
	{
		beatnik = GetComponent<Beatnik>();
		animator = GetComponent<Animator>();
		ApplyBodyParts();
	}

	/// <summary>
	/// While true, the part, accessory and slider setters store their values without re-applying.
	/// EndBatch and EndSliderBatch clear the flag.
	/// </summary>
	private bool isBatching = false;

	public string GetPartTag(BeatnikParts part)
	{
		return BeatnikDataMgr.Instance.partTags[part];
	}

	public string GetAccessoryTag(BeatnikAccessories accessory)
	{
		return BeatnikDataMgr.Instance.accessoryTags[accessory];
	}

	/// <summary>
	/// Unlike GetPart, this ignores any override and returns the saved choice.
	/// </summary>
	public string GetRawPart(BeatnikParts part)
	{
		return GetPublicData().GetPart(part);
	}

	/// <summary>
	/// Any override wins, even an empty string. ApplyBodyParts hides a part whose name is empty, so
	/// an empty override hides the part.
	/// </summary>
	public string GetPart(BeatnikParts part)
	{
		if (overrideParts.ContainsKey(part))
		{
			return overrideParts[part];
		}

		return GetPublicData().GetPart(part);
	}

	/// <summary>
	/// Writes saved data. If an override exists for this part, the change is not visible until the
	/// override is cleared.
	/// </summary>
	public void SetPart(BeatnikParts part, string partName)
	{
		GetPublicData().SetPart(part, partName);
		if (!isBatching)
		{
			ApplyBodyParts();
		}
	}

	public string GetAccessory(BeatnikAccessories accessory)
	{
		if (overrideAccessories.ContainsKey(accessory))
		{
			return overrideAccessories[accessory];
		}
		
		return GetPublicData().GetAccessory(accessory);
	}

	public void SetAccessory(BeatnikAccessories accessory, string accessoryName)
	{
		GetPublicData().SetAccessory(accessory, accessoryName);
		if (!isBatching)
		{
			ApplyBodyParts();
		}
	}

	public void StartBatch()
	{
		isBatching = true;
	}

	/// <summary>
	/// With apply false the batched changes stay unapplied; LoadRandomSliders relies on a later
	/// Rebuild instead.
	/// </summary>
	public void EndBatch(bool apply = true)
	{
		isBatching = false;
		if (apply)
		{
			ApplyBodyParts();
		}
	}

	/// <summary>
	/// Re-applies only the animator sliders, which costs less than the full rebuild EndBatch does.
	/// </summary>
	private void EndSliderBatch()
	{
		isBatching = false;
		ApplySliders();
	}

	/// <summary>
	/// Maps each stored 0–1 slider value into the range that the last ApplyBodyParts computed,
	/// defaulting to 0–1, then poses that slider's animation state at the result.
	/// </summary>
	private void ApplySliders()
	{
		foreach (KeyValuePair<string, BeatnikSlider> kvp in BeatnikDataMgr.Instance.sliders)
		{
			string sliderName = kvp.Key;
			string animName = kvp.Value.animName;
			int layerInt = kvp.Value.layer;
			float val = GetSliderValue(sliderName);

			float minVal;
			if (!sliderMin.TryGetValue(sliderName, out minVal))
			{
				minVal = 0;
			}

			float maxVal;
			if (!sliderMax.TryGetValue(sliderName, out maxVal))
			{
				maxVal = 1;
			}

			// With value 0.5, min 0.2 and max 0.6 this gives 0.2 + 0.4 × 0.5 = 0.4. A hat sets min
			// equal to max, which fixes the slider whatever its value.
			val = minVal + (maxVal - minVal) * val;

			if (animator != null)
			{
				// The value is used as a normalized time on the slider's layer and is capped at
				// 0.99.
				animator.Play(animName, layerInt, Mathf.Clamp(val, 0, .99f));
			}
		}
	}

	/// <summary>
	/// ignoreOverride reads the saved value; the buff-complete handler uses it to blend back to
	/// what the player chose.
	/// </summary>
	public float GetSliderValue(string name, bool ignoreOverride = false)
	{
	    if (!ignoreOverride && overrideSliders.ContainsKey(name))
	    {
            return overrideSliders[name];
	    }

		return GetPublicData().GetSliderValue(name);
	}
	
	/// <summary>
	/// Writes saved data even while an override for this slider exists, and GetSliderValue keeps
	/// returning the override.
	/// </summary>
	public void SetSliderValue(string name, float value)
	{
		GetPublicData().SetSliderValue(name, value);
		if (!isBatching)
		{
			ApplySliders();
		}
	}

	/// <summary>
	/// Draws each slider from a band around the midpoint. A variance of 0.2 gives values from 0.3
	/// to 0.7. The results go into saved data, not overrides.
	/// </summary>
	public void RandomizeSliders()
	{
		float randomVariance = DataMgr.Instance.GetFileArray("body_config").GetTaggedFloat("slider_max_variance");

		// Batching makes each SetSliderValue skip ApplySliders, so EndSliderBatch applies all
		// sliders once.
		isBatching = true;
		foreach (KeyValuePair<string, BeatnikSlider> kvp in BeatnikDataMgr.Instance.sliders)
		{
            SetSliderValue(kvp.Key, UnityEngine.Random.Range(0.5f - randomVariance, 0.5f + randomVariance));
		}
		EndSliderBatch();
		isBatching = false;
	}

	public string GetColorPalette()
	{
		return GetPublicData().GetColorPalette();
	}

	/// <summary>
	/// Applies at once whether or not a batch is open.
	/// </summary>
	public void SetColorPalette(string palette)
	{
		GetPublicData().SetColorPalette(palette);
		ApplyColorPalette();
	}
	
	/// <summary>
	/// Per-slider limits, keyed by slider name. They are cleared at the start of each
	/// ApplyBodyParts and rebuilt from part and hat data.
	/// </summary>
	private Dictionary<string, float> sliderMin = new Dictionary<string, float>();
	private Dictionary<string, float> sliderMax = new Dictionary<string, float>();
	/// <summary>
	/// Outer key is the expression name, with the empty string as the default expression. Inner key
	/// is the texture key of an eye mesh. The mouth map is flat: expression name to texture.
	/// </summary>
	private Dictionary<string, Dictionary<string, Texture2D>> eyeExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
	private Dictionary<string, Dictionary<string, Texture2D>> eyeMaskExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
	private Dictionary<string, Dictionary<string, Texture2D>> eyePupilExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
	private Dictionary<string, Texture2D> mouthExpressions = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Renderers found for each part, keyed by texture key. SetEyeExpression, SetMouthExpression
	/// and ApplyShoes read this map, so ApplyBodyParts must have run first.
	/// </summary>
	private Dictionary<BeatnikParts, Dictionary<string, Renderer>> partMeshes = new Dictionary<BeatnikParts, Dictionary<string, Renderer>>();
	/// <summary>
	/// Full rebuild. It restores base materials, walks every part, then applies accessories, which
	/// re-apply sliders, and finally the palette, and raises OnRebuild. The expression maps are
	/// replaced with new instances rather than cleared.
	/// </summary>
	private void ApplyBodyParts()
	{
		sliderMin.Clear();
		sliderMax.Clear();
		partMeshes.Clear();

		CreateMaterials();
		eyeExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
		eyePupilExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
		eyeMaskExpressions = new Dictionary<string, Dictionary<string, Texture2D>>();
		mouthExpressions = new Dictionary<string, Texture2D>();
		Dictionary<string, Texture2D> eyeTextures = new Dictionary<string, Texture2D>();
		Dictionary<string, Texture2D> pupilTextures = new Dictionary<string, Texture2D>();
		Dictionary<string, Texture2D> maskTextures = new Dictionary<string, Texture2D>();
		for (int i=0; i<(int)BeatnikParts.NumParts; ++i)
		{
			BeatnikParts currentPart = (BeatnikParts)i;

			string partName = GetPart(currentPart);
			Dictionary<string, Renderer> renderers = new Dictionary<string, Renderer>();
			partMeshes[currentPart] = renderers;
			// partArr is null when the part name has no entry in the part's table, for example
			// when the name is empty.
			DataArray partsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[currentPart]);
			DataArray partArr = partsArr.GetArrayWithTag(partName);
			DataArray partTexArr = partArr == null ? null : partArr.GetArrayWithTag("textures");
			foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[currentPart])
			{
				string textureKey = kvp.Key;
				string meshName = kvp.Value;

				Texture2D texture = null;
				// Without a "textures" block the part name is the texture name. With one, each
				// texture key looks up its own name, and a missing key gives an empty string.
				string texName = partTexArr == null ? partName : partTexArr.GetTaggedString(textureKey, string.Empty);
				if (partName != string.Empty)
				{
					texture = GetTexture(currentPart, texName);
				}

				Transform meshTransform = transform.Find(meshName);
				if (meshTransform != null)
				{
					// The renderer is recorded even when no texture is found, so expression and
					// shoe code can still reach it.
					renderers[textureKey] = meshTransform.renderer;
					// Three outcomes: a texture sets it and shows the mesh, an empty part hides
					// the mesh, and a named part without a texture leaves the renderer as it was.
					if (texture != null)
					{
						meshTransform.renderer.material.SetTexture("_MainTex", texture);
						meshTransform.renderer.enabled = true;
					}
					else if (partName == string.Empty || partName == null)
					{
						meshTransform.renderer.enabled = false;
					}
				}
				else
				{
					BeatniksDebugMgr.Log(meshName + " not found!");
				}

				// Eyes also get optional pupil and pupil-mask textures, per-key pupil offsets and
				// size and speed factors. The defaults are 0.5, 25 and 0.25 unless the part entry
				// sets them.
				if (currentPart == BeatnikParts.kEyes)
				{
					DataArray pupilTexturesArr = partArr == null ? null : partArr.GetArrayWithTag("pupil_textures");
					Texture2D pupilTexture = null;
					string pupilTextureName = pupilTexturesArr == null ? string.Empty : pupilTexturesArr.GetTaggedString(textureKey, string.Empty);
					if (pupilTextureName != string.Empty)
					{
						pupilTexture = GetTexture(currentPart, pupilTextureName);
					}

					DataArray pupilMaskTexturesArr = partArr == null ? null : partArr.GetArrayWithTag("pupil_mask_textures");
					Texture2D pupilMaskTexture = null;
					string pupilMaskTextureName = pupilMaskTexturesArr == null ? string.Empty : pupilMaskTexturesArr.GetTaggedString(textureKey, string.Empty);
					if (pupilMaskTextureName != string.Empty)
					{
						pupilMaskTexture = GetTexture(currentPart, pupilMaskTextureName);
					}

					float pupilX = 0.0f;
					float pupilY = 0.0f;
					if (partArr != null)
					{
						DataArray pupilOffsets = partArr.GetArrayWithTag("pupil_offsets");
						if (pupilOffsets != null)
						{
							// The offset array for this texture key holds x at index 0 and y at
							// index 1.
							DataArray pupilOffsetArr = pupilOffsets.GetTaggedArray(textureKey);
							pupilX = pupilOffsetArr.GetFloat(0);
							pupilY = pupilOffsetArr.GetFloat(1);
						}
					}

					float pupilSize = 0.5f;
					float pupilXMultiplier = 25.0f;
					float pupilYMultiplier = 0.25f;
					if (partArr != null)
					{
						pupilSize = partArr.GetTaggedFloat("pupil_size", pupilSize);
						pupilXMultiplier = partArr.GetTaggedFloat("pupil_x_multiplier", pupilXMultiplier);
						pupilYMultiplier = partArr.GetTaggedFloat("pupil_y_multiplier", pupilYMultiplier);
					}

					if (meshTransform != null)
					{
						// A missing pupil texture or mask is set as null, which clears any texture
						// left by an earlier eye part.
						meshTransform.renderer.material.SetTexture("_PupilTex", pupilTexture);
						meshTransform.renderer.material.SetTexture("_PupilMask", pupilMaskTexture);
						meshTransform.renderer.material.SetFloat("_pupil_size", pupilSize);
						meshTransform.renderer.material.SetFloat("_pupil_x_multiplier", pupilXMultiplier);
						meshTransform.renderer.material.SetFloat("_pupil_y_multiplier", pupilYMultiplier);
						meshTransform.renderer.material.SetFloat("_pupil_x_offset", pupilX);
						meshTransform.renderer.material.SetFloat("_pupil_y_offset", pupilY);
					}

					// Collected per texture key and stored after the mesh loop as the default
					// expression.
					eyeTextures[textureKey] = texture;
					maskTextures[textureKey] = pupilMaskTexture;
					pupilTextures[textureKey] = pupilTexture;
				}
				else if (currentPart == BeatnikParts.kMouth)
				{
					// The mouth keeps a single default texture, so with several mouth meshes the
					// last texture key wins.
					mouthExpressions[string.Empty] = texture;
				}
				else if (i == (int)BeatnikParts.kBody)
				{
					// For the body, only the child mesh whose texture key equals the body part
					// name stays active, so the body's keys name body variants.
					if (meshTransform != null)
					{
						meshTransform.gameObject.SetActive(textureKey == partName);
					}
				}
			}

			if (currentPart == BeatnikParts.kEyes)
			{
				// The default entries stored under the empty key are what SetEyeExpression falls
				// back to.
				eyeExpressions[string.Empty] = eyeTextures;
				eyeMaskExpressions[string.Empty] = maskTextures;
				eyePupilExpressions[string.Empty] = pupilTextures;
				if (partArr != null)
				{
					DataArray ExpressionsArr = partArr.GetArrayWithTag("expressions");
					if (ExpressionsArr != null)
					{
						// Node 0 is skipped. Each later node is an expression whose first string
						// is its name, with optional sub-arrays for eye, pupil and mask textures.
						for (int exprIndex = 1; exprIndex < ExpressionsArr.GetNumNodes(); ++exprIndex)
						{
							DataArray exprArr = ExpressionsArr.GetArray(exprIndex);
							string exprName = exprArr.GetString(0);
							Dictionary<string, Texture2D> exprTextures = AddExpressionDataToDictionary(exprArr.GetArrayWithTag("textures"), BeatnikParts.kEyes);
							Dictionary<string, Texture2D> pupilExprTextures = AddExpressionDataToDictionary(exprArr.GetArrayWithTag("pupil_textures"), BeatnikParts.kEyes);
							Dictionary<string, Texture2D> maskExprTextures = AddExpressionDataToDictionary(exprArr.GetArrayWithTag("pupil_mask_textures"), BeatnikParts.kEyes);
							// A null map means that sub-array is absent. No entry is stored, so
							// that texture type falls back to the default expression.
							if (exprTextures != null)
							{
								eyeExpressions[exprName] = exprTextures;
							}
							if (pupilExprTextures != null)
							{
								eyePupilExpressions[exprName] = pupilExprTextures;
							}
							if (maskExprTextures != null)
							{
								eyeMaskExpressions[exprName] = maskExprTextures;
							}
						}
					}
				}
			}
			else if (currentPart == BeatnikParts.kMouth && partArr != null)
			{
				DataArray ExpressionsArr = partArr.GetArrayWithTag("expressions");
				if (ExpressionsArr != null)
				{
					// Each mouth expression is a name and a texture name. Textures that fail to
					// load are left out, and lookups then fall back to the default.
					for (int exprIndex = 1; exprIndex < ExpressionsArr.GetNumNodes(); ++exprIndex)
					{
						DataArray exprArr = ExpressionsArr.GetArray(exprIndex);
						string exprName = exprArr.GetString(0);
						string texName = exprArr.GetString(1);
						Texture2D texture = GetTexture(currentPart, texName);
						if (texture)
						{
							mouthExpressions[exprName] = texture;
						}
					}
				}
			}

			// Slider blocks list candidate sets. The first set whose node 0 is an array of part
			// names, all worn right now, sets the ranges. If none matches, the set tagged
			// "default" is used.
			if (partArr != null)
			{
				DataArray abilitiesArr = partArr.GetArrayWithTag("sliders");
				if (abilitiesArr != null)
				{
					bool appliedPart = false;
					for (int j=1; j<abilitiesArr.GetNumNodes(); ++j)
					{
						DataArray partSetArr = abilitiesArr.GetArray(j);
						// Entries whose first node is not an array, such as the "default" set,
						// cannot be chosen by the part-name match.
						if (partSetArr.GetNode(0).GetDataType() != DataNodeType.kArray)
						{
							continue;
						}
						DataArray partNamesArr = partSetArr.GetArray(0);
						bool success = true;
						for (int k=0; k<partNamesArr.GetNumNodes(); ++k)
						{
							string name = partNamesArr.GetString(k);
							if (!HasBodyPart(name))
							{
								success = false;
								break;
							}
						}
						if (success)
						{
							// Narrows the ranges, intersecting them with the ranges from parts
							// handled earlier in this loop.
							ApplySlidersFromArray(partSetArr);
							appliedPart = true;
							break;
						}
					}
					if (!appliedPart)
					{
						DataArray defaultSlidersArr = abilitiesArr.GetArrayWithTag("default");
						ApplySlidersFromArray(defaultSlidersArr);
					}
				}
			}
		}

		// Poses the body-type animation at the body entry's "anim_frame", separate from the slider
		// states.
		if (animator != null)
		{
			DataArray arr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kBody]);
			DataArray bodyArr = arr.GetArrayWithTag(GetPart(BeatnikParts.kBody));
			if (bodyArr != null)
			{
				animator.Play(BeatnikDataMgr.Instance.bodyTypeAnim, BeatnikDataMgr.Instance.bodyTypeLayer, bodyArr.GetTaggedFloat("anim_frame"));
			}
		}

		// Accessories come after the parts because the hat resets slider ranges and forehead
		// materials. The palette comes last so that a swapped-in hat material also gets the
		// colours.
		ApplyAccessories();
		ApplyColorPalette();

		if (OnRebuild != null)
		{
			OnRebuild(this, null);
		}
	}

	/// <summary>
	/// Returns null when the array is absent and a possibly empty map when it is present. Each node
	/// from index 1 is a key and a texture name, and textures that fail to load are skipped.
	/// </summary>
	private Dictionary<string, Texture2D> AddExpressionDataToDictionary(DataArray arr, BeatnikParts part)
	{
		if (arr == null)
		{
			return null;
		}

		Dictionary<string, Texture2D> retVal = new Dictionary<string, Texture2D>();

		for (int i=1; i<arr.GetNumNodes(); ++i)
		{
			string key = arr.GetArray(i).GetString(0);
			string texName = arr.GetArray(i).GetString(1);
			Texture2D texture = GetTexture(part, texName);
			if (texture)
			{
				retVal[key] = texture;
			}
		}

		return retVal;
	}

	/// <summary>
	/// Each node from index 1 is a slider name, a minimum and an optional maximum; with one value,
	/// min and max are equal. Ranges intersect with earlier ones: 0–1, then 0.2–0.8, then 0.5–0.9
	/// gives 0.5–0.8.
	/// </summary>
	private void ApplySlidersFromArray(DataArray arr)
	{
		for (int j=1; j<arr.GetNumNodes(); ++j)
		{
			string sliderName = arr.GetArray(j).GetString(0);
			float val = arr.GetArray(j).GetFloat(1);
			float val2 = val;
			if (arr.GetArray(j).GetNumNodes() > 2)
			{
				val2 = arr.GetArray(j).GetFloat(2);
			}

			float prevMin;
			if (!sliderMin.TryGetValue(sliderName, out prevMin))
			{
				prevMin = 0.0f;
			}

			float prevMax;
			if (!sliderMax.TryGetValue(sliderName, out prevMax))
			{
				prevMax = 1.0f;
			}

			sliderMin[sliderName] = Mathf.Max(val, prevMin);
			sliderMax[sliderName] = Mathf.Min(val2, prevMax);
		}
	}

	/// <summary>
	/// With no palette set this returns early, and the colours already on the materials stay.
	/// </summary>
	private void ApplyColorPalette()
	{
		string colorPalette = GetColorPalette();
		if (colorPalette == null || colorPalette == string.Empty)
		{
			return;
		}

		// Sets the palette's three colours on every part mesh found, including meshes that part
		// data hid.
		BeatnikColorPalette palette = BeatnikDataMgr.Instance.colorPalettes[GetColorPalette()];
		for (int i = 0; i < (int)BeatnikParts.NumParts; ++i)
		{
			BeatnikParts currentPart = (BeatnikParts)i;

			foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[currentPart])
			{
				string meshName = kvp.Value;

				Transform meshTransform = transform.Find(meshName);
				if (meshTransform != null)
				{
					meshTransform.renderer.material.SetColor("_Primary", palette.primary);
					meshTransform.renderer.material.SetColor("_Secondary", palette.secondary);
					meshTransform.renderer.material.SetColor("_Tertiary", palette.tertiary);
				}
			}
		}
	}
	
	private BeatnikPublicData GetPublicData()
	{
		if (beatnik == null)
		{
			beatnik = GetComponent<Beatnik>();
		}
		return beatnik.GetPublicData();
	}

	private BeatnikPrivateData GetPrivateData()
	{
		if (beatnik == null)
		{
			beatnik = GetComponent<Beatnik>();
		}
		return beatnik.GetPrivateData();
	}

	private void ApplyAccessories()
	{
		ApplyHat();
		ApplyTattoo();
		ApplyNeck();
		ApplyGlasses();
		ApplyShoes();
		
		// accessories can mess with sliders, so re-apply sliders at the end
		ApplySliders();
	}

	/// <summary>
	/// A worn hat fixes each listed slider by setting both limits to one value, then textures the
	/// forehead meshes with the hat material. With no hat the forehead keeps what ApplyBodyParts
	/// gave it.
	/// </summary>
	private void ApplyHat()
	{
		string accName = GetAccessory(BeatnikAccessories.kHat);
		if (accName == null || accName == string.Empty)
		{
			return;
		}
		
		DataArray accArr = BeatnikDataMgr.Instance.accessoriesArr.GetArrayWithTag(BeatnikDataMgr.Instance.accessoryTags[BeatnikAccessories.kHat]);
		DataArray accNameArr = accArr.GetArrayWithTag(accName);
		DataArray slidersArr = accNameArr.GetArrayWithTag("sliders");
		for (int j=1; j<slidersArr.GetNumNodes(); ++j)
		{
			string sliderName = slidersArr.GetArray(j).GetString(0);
			float val = slidersArr.GetArray(j).GetFloat(1);
			sliderMin[sliderName] = val;
			sliderMax[sliderName] = val;
		}
		
		Texture2D texture = null;
		// The hat's texture name is the first node of its accessory entry.
		string texName = accNameArr.GetString(0);
		if (accName != string.Empty)
		{
			texture = Accessory.GetAccessory(BeatnikAccessories.kHat, texName);
		}
		foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[BeatnikParts.kForehead])
		{
			string meshName = kvp.Value;
			Transform meshTransform = transform.Find(meshName);
			if (meshTransform != null)
			{
				if (texture != null)
				{
					// Reading renderer.material gives an instance, which is destroyed before the
					// shared material is swapped. The next read creates a new instance of the hat
					// material.
					if (meshTransform.renderer.sharedMaterial != hatMat)
					{
						Destroy(meshTransform.renderer.material);
						meshTransform.renderer.sharedMaterial = hatMat;
					}
					meshTransform.renderer.material.SetTexture("_MainTex", texture);
					meshTransform.renderer.enabled = true;
				}
				else if (accName != string.Empty && accName != null)
				{
					BeatniksDebugMgr.Log(accName + " not found!");
				}
			}
			else
			{
				BeatniksDebugMgr.Log(meshName + " not found!");
			}
		}
	}

	/// <summary>
	/// Places the tattoo on the body meshes. The body entry gives the centre and base scale at
	/// nodes 1 and 2, and the tattoo's own "scale" multiplies them, with one value applying to both
	/// axes. With no tattoo the texture is null, which clears it.
	/// </summary>
	private void ApplyTattoo()
	{
		string accName = GetAccessory(BeatnikAccessories.kTattoo);
		Texture2D texture = accName == string.Empty || accName == null ? null : Accessory.GetAccessory(BeatnikAccessories.kTattoo, accName);
		string partName = GetPart(BeatnikParts.kBody);
		DataArray partsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kBody]);
		DataArray partArr = partsArr.GetArrayWithTag(partName);
		Vector2 center;
		Vector2 scale;
		if (partArr != null)
		{
			DataArray centerArr = partArr.GetArrayWithTag("tattoo_center");
			DataArray scaleArr = partArr.GetArrayWithTag("tattoo_scale");
			
			center = new Vector2(centerArr.GetFloat(1), centerArr.GetFloat(2));
			scale = new Vector2(scaleArr.GetFloat(1), scaleArr.GetFloat(2));
		}
		else
		{
			center = new Vector2(0.5f, 0.5f);
			scale = new Vector2(1.0f, 1.0f);
		}

		int shift = 0;
		DataArray accArr = BeatnikDataMgr.Instance.accessoriesArr.GetArrayWithTag(BeatnikDataMgr.Instance.accessoryTags[BeatnikAccessories.kTattoo]);
		DataArray tattooArr = accArr.GetArrayWithTag(accName);
		if (tattooArr != null)
		{
			DataArray scaleArr = tattooArr.GetArrayWithTag("scale");
			if (scaleArr != null)
			{
				scale.x *= scaleArr.GetFloat(1);
				if (scaleArr.GetNumNodes() > 2)
					scale.y *= scaleArr.GetFloat(2);
				else
					scale.y *= scaleArr.GetFloat(1);
			}
		    
            // "use_palette" is passed to the shader as an integer, 0 when absent.
            shift = tattooArr.GetTaggedInt("use_palette", 0);
        }

        // With centre (0.5, 0.5) and scale (1, 1) this is (0, 0, 1, 1). With scale (2, 2) it is
        // (0.5, 0.5, 0.5, 0.5).
        Vector4 xfm = new Vector4(0.5f * scale.x - center.x, 0.5f * scale.y - center.y, 1.0f / scale.x, 1.0f / scale.y);
		foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[BeatnikParts.kBody])
		{
			string meshName = kvp.Value;
			Transform meshTransform = transform.Find(meshName);
			if (meshTransform != null)
			{
				meshTransform.renderer.material.SetTexture("_TattooTex", texture);

				meshTransform.renderer.material.SetVector("_tattoo_xfm", xfm);

                meshTransform.renderer.material.SetInt("_shift_tattoo", shift);
            }
		}
	}

	/// <summary>
	/// Places the neck accessory on the body meshes, the same way as the tattoo except that the
	/// offset also uses a configured equip point.
	/// </summary>
	private void ApplyNeck()
	{
		string accName = GetAccessory(BeatnikAccessories.kNeck);
		Texture2D texture = accName == string.Empty || accName == null ? null : Accessory.GetAccessory(BeatnikAccessories.kNeck, accName);
		string partName = GetPart(BeatnikParts.kBody);
		DataArray partsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kBody]);
		DataArray partArr = partsArr.GetArrayWithTag(partName);
		
		Vector2 center;
		Vector2 scale;
		if (partArr != null)
		{
			DataArray centerArr = partArr.GetArrayWithTag("neck_center");
			DataArray scaleArr = partArr.GetArrayWithTag("neck_scale");
			
			center = new Vector2(centerArr.GetFloat(1), centerArr.GetFloat(2));
			scale = new Vector2(scaleArr.GetFloat(1), scaleArr.GetFloat(2));
		}
		else
		{
			center = new Vector2(0.5f, 0.5f);
			scale = new Vector2(1.0f, 1.0f);
		}

		int shift = 0;
		DataArray accArr = BeatnikDataMgr.Instance.accessoriesArr.GetArrayWithTag(BeatnikDataMgr.Instance.accessoryTags[BeatnikAccessories.kNeck]);
		DataArray scarfArr = accArr.GetArrayWithTag(accName);
		if (scarfArr != null)
		{
			DataArray scaleArr = scarfArr.GetArrayWithTag("scale");
			if (scaleArr != null)
			{
				scale.x *= scaleArr.GetFloat(1);
				if (scaleArr.GetNumNodes() > 2)
					scale.y *= scaleArr.GetFloat(2);
				else
					scale.y *= scaleArr.GetFloat(1);
			}
		    shift = scarfArr.GetTaggedInt("use_palette", 0);
        }
		
		// The equip point is the "center" of the accessory_data entry tagged 1, read at nodes 1
		// and 2.
		DataArray configAccArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("accessory_data").GetArrayWithTag(1);
		DataArray equipPointArr = configAccArr.GetArrayWithTag("center");
		Vector2 equipPt = new Vector2(equipPointArr.GetFloat(1), equipPointArr.GetFloat(2));
		
		// Scarf coordinate's are relative to the back of the body's neck
		Vector4 xfm = new Vector4((1.0f - equipPt.x) * scale.x - center.x, (1.0f - equipPt.y) * scale.y - center.y, 1.0f / scale.x, 1.0f / scale.y);
		foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[BeatnikParts.kBody])
		{
			string meshName = kvp.Value;
			Transform meshTransform = transform.Find(meshName);
			if (meshTransform != null)
			{
				meshTransform.renderer.material.SetTexture("_NeckTex", texture);

				meshTransform.renderer.material.SetVector("_neck_xfm", xfm);

                meshTransform.renderer.material.SetInt("_shift_neck", shift);
            }
		}
	}

	/// <summary>
	/// The glasses mesh is named in the accessory_data entry tagged 4. The whole GameObject is
	/// switched on or off instead of just its renderer.
	/// </summary>
	private void ApplyGlasses()
	{
		string accName = GetAccessory(BeatnikAccessories.kGlasses);
		Texture2D texture = accName == string.Empty || accName == null ? null : Accessory.GetAccessory(BeatnikAccessories.kGlasses, accName);
		
		DataArray configAccArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("accessory_data").GetArrayWithTag(4);
		string meshName = configAccArr.GetTaggedString("mesh");
		Transform meshTransform = transform.Find(meshName);
		
		if (meshTransform == null)
		{
			return;
		}
		
		if (texture != null)
		{
			meshTransform.gameObject.SetActive(true);
			if (meshTransform.renderer.sharedMaterial != glassesMat)
			{
				Destroy(meshTransform.renderer.material);
				meshTransform.renderer.sharedMaterial = glassesMat;
			}
			meshTransform.renderer.material.SetTexture("_MainTex", texture);
		}
		else
		{
			meshTransform.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shoes depend on the worn legs. The leg entry's "size" selects the shoe's texture set, and
	/// each configured [leg part, shoe mesh] pair shows the shoe mesh and sets "_Cutoff" on the
	/// matching leg renderer.
	/// </summary>
	private void ApplyShoes()
	{
		string accName = GetAccessory(BeatnikAccessories.kShoes);
		string legName = GetPart(BeatnikParts.kLegs);
		if (legName == null || legName == string.Empty)
		{
			return;
		}
		
		DataArray legsArr = BeatnikDataMgr.Instance.partsArr.GetArrayWithTag(BeatnikDataMgr.Instance.partTags[BeatnikParts.kLegs]).GetArrayWithTag(GetPart(BeatnikParts.kLegs));
		if (legsArr == null)
		{
			BeatniksDebugMgr.LogWarning("No leg data for leg " + legName + ", can't apply shoes");
			return;
		}
		string legSize = legsArr.GetTaggedString("size");
		
		DataArray configAccArr = BeatnikDataMgr.Instance.configArr.GetArrayWithTag("accessory_data").GetArrayWithTag(2).GetArrayWithTag("meshes");
		
		DataArray shoeArr = null;
		if (accName != string.Empty && accName != null)
		{
			shoeArr = BeatnikDataMgr.Instance.accessoriesArr.GetArrayWithTag(BeatnikDataMgr.Instance.accessoryTags[BeatnikAccessories.kShoes]).GetArrayWithTag(accName);
		}
		
		DataArray legTexArr = null;
		// The shoe-level cutoff defaults to 0.5. A leg-part entry with a third node overrides it
		// for that part.
		float cutoff = 0.5f;
		if (shoeArr != null)
		{
			DataArray sizesArr = shoeArr.GetArrayWithTag("sizes");
			legTexArr = sizesArr.GetArrayWithTag(legSize);
			cutoff = shoeArr.GetTaggedFloat("cutoff", cutoff);
		}
		
		for (int i=1; i<configAccArr.GetNumNodes(); ++i)
		{
			string legPart = configAccArr.GetArray(i).GetString(0);
			string meshName = configAccArr.GetArray(i).GetString(1);
			Transform meshTransform = transform.Find(meshName);
			// Indexes the leg renderers recorded by ApplyBodyParts earlier in the same rebuild.
			Renderer leg = partMeshes[BeatnikParts.kLegs][legPart];
			if (legTexArr != null)
			{
				string texName = legTexArr.GetTaggedString(legPart);
				float cutoffCheck = cutoff;
				if (legTexArr.GetArrayWithTag(legPart).GetNumNodes() > 2)
				{
					cutoffCheck = legTexArr.GetArrayWithTag(legPart).GetFloat(2);
				}
				Texture2D texture = Accessory.GetAccessory(BeatnikAccessories.kShoes, texName);
				if (meshTransform.renderer.sharedMaterial != shoeMat)
				{
					Destroy(meshTransform.renderer.material);
					meshTransform.renderer.sharedMaterial = shoeMat;
				}
				meshTransform.renderer.material.mainTexture = texture;
				meshTransform.gameObject.SetActive(true);

				leg.material.SetFloat("_Cutoff", cutoffCheck);
			}
			else
			{
				// Without shoes the shoe mesh is hidden and the leg cutoff is set to 0.
				meshTransform.gameObject.SetActive(false);

				leg.material.SetFloat("_Cutoff", 0);
			}
		}
	}

	/// <summary>
	/// Exact match against every current part name, overrides included.
	/// </summary>
	private bool HasBodyPart(string name)
	{
		for (int i=0; i<(int)BeatnikParts.NumParts; ++i)
		{
			if (GetPart((BeatnikParts)i) == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Restores each part mesh's base shared material and destroys the old instance. Accessory
	/// materials from an earlier build are replaced before each rebuild re-applies accessories.
	/// </summary>
	private void CreateMaterials()
	{
		for (int i = 0; i < (int)BeatnikParts.NumParts; ++i)
		{
			BeatnikParts currentPart = (BeatnikParts)i;

			foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[currentPart])
			{
				string meshName = kvp.Value;
				Transform meshTransform = transform.Find(meshName);
				if (meshTransform != null)
				{
					Material mat;
					if (i == (int)BeatnikParts.kBody)
					{
						mat = bodyMat;
					}
					else if (currentPart == BeatnikParts.kEyes)
					{
						mat = eyeMat;
					}
					else if (currentPart == BeatnikParts.kLegs)
					{
						mat = legMat;
					}
					else
					{
						mat = mainMat;
					}
					if (meshTransform.renderer.sharedMaterial != mat)
					{
						Destroy(meshTransform.renderer.material);
						meshTransform.renderer.sharedMaterial = mat;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each of the three texture types falls back to the default expression on its own, so an
	/// expression may change only some of them. The default must exist, which needs an earlier
	/// ApplyBodyParts.
	/// </summary>
	public void SetEyeExpression(string expression)
	{
		Dictionary<string, Texture2D> textures;
		if (!eyeExpressions.TryGetValue(expression, out textures))
		{
			textures = eyeExpressions[string.Empty];
		}

		Dictionary<string, Texture2D> maskTextures;
		if (!eyeMaskExpressions.TryGetValue(expression, out maskTextures))
		{
			maskTextures = eyeMaskExpressions[string.Empty];
		}

		Dictionary<string, Texture2D> pupilTextures;
		if (!eyePupilExpressions.TryGetValue(expression, out pupilTextures))
		{
			pupilTextures = eyePupilExpressions[string.Empty];
		}

		Dictionary<string, Renderer> renderers = partMeshes[BeatnikParts.kEyes];
		foreach (KeyValuePair<string, Renderer> kvp in renderers)
		{
			// Each eye renderer's key must appear in every chosen map.
			kvp.Value.material.SetTexture("_MainTex", textures[kvp.Key]);
			kvp.Value.material.SetTexture("_PupilTex", pupilTextures[kvp.Key]);
			kvp.Value.material.SetTexture("_PupilMask", maskTextures[kvp.Key]);
		}
	}

	/// <summary>
	/// An unknown expression name uses the default mouth texture.
	/// </summary>
	public void SetMouthExpression(string expression)
	{
		Texture2D texture;
		if (!mouthExpressions.TryGetValue(expression, out texture))
		{
			texture = mouthExpressions[string.Empty];
		}

		Dictionary<string, Renderer> renderers = partMeshes[BeatnikParts.kMouth];
		foreach (KeyValuePair<string, Renderer> kvp in renderers)
		{
			kvp.Value.material.SetTexture("_MainTex", texture);
		}
	}

	#region Override parts stuff

	/// <summary>
	/// Temporary choices that are never written to saved data. The getters prefer them over saved
	/// values.
	/// </summary>
	private Dictionary<BeatnikParts, string> overrideParts = new Dictionary<BeatnikParts, string>();
	private Dictionary<BeatnikAccessories, string> overrideAccessories = new Dictionary<BeatnikAccessories, string>();
	private Dictionary<string, float> overrideSliders = new Dictionary<string, float>();

	/// <summary>
	/// Always rebuilds, even inside a batch.
	/// </summary>
	public void SetOverridePart(BeatnikParts part, string partName)
	{
		overrideParts[part] = partName;
		ApplyBodyParts();
	}

	public void ClearOverrideParts()
	{
		if (overrideParts.Count > 0)
		{
			overrideParts.Clear();
			if (!isBatching)
			{
				ApplyBodyParts();
			}
		}
	}

	public void SetOverrideAccessory(BeatnikAccessories accessory, string accName)
	{
		overrideAccessories[accessory] = accName;
		if (!isBatching)
		{
			ApplyBodyParts();
		}
	}

	public void ClearOverrideAccessories()
	{
		if (overrideAccessories.Count > 0)
		{
			overrideAccessories.Clear();
			if (!isBatching)
			{
				ApplyBodyParts();
			}
		}
	}

	public void ClearOverrideAccessory(BeatnikAccessories accessory)
	{
		if (overrideAccessories.Remove(accessory) && !isBatching)
		{
			ApplyBodyParts();
		}
	}

	/// <summary>
	/// Re-applies only the sliders. ClearOverrideSliders does a full rebuild instead.
	/// </summary>
	public void SetOverrideSliders(string sliderName, float sliderVal)
	{
		overrideSliders[sliderName] = sliderVal;
		if (!isBatching)
		{
			ApplySliders();
		}
	}

	public void ClearOverrideSliders()
	{
	    if (overrideSliders.Count > 0)
	    {
	        overrideSliders.Clear();
	        if (!isBatching)
	        {
	            ApplyBodyParts();
	        }
	    }
	}
	#endregion

    /// <summary>
    /// The value goes only onto the current body material instances; this class does not store it.
    /// </summary>
    public void SetDirtiness(float dirtiness)
    {
        foreach (KeyValuePair<string, string> kvp in BeatnikDataMgr.Instance.partMeshes[BeatnikParts.kBody])
        {
            string meshName = kvp.Value;
            Transform meshTransform = transform.Find(meshName);
            if (meshTransform != null)
            {
                meshTransform.renderer.material.SetFloat("_dirt_mul", dirtiness);
            }
        }
    }

    /// <summary>
    /// Restores the stored random values as overrides without applying them. Start and OnEnable
    /// call Rebuild afterwards.
    /// </summary>
    private void LoadRandomSliders()
    {
        Dictionary<string, float> randomSliders = GetPrivateData().GetRandomziedSliders();

        StartBatch();
        foreach (KeyValuePair<string, float> pair in randomSliders)
        {
            SetOverrideSliders(pair.Key, pair.Value);
        }

        EndBatch(false);
    }

    /// <summary>
    /// When the buff ends, sliders blend over one second back to the saved values, read with
    /// overrides ignored, and the overrides are then cleared.
    /// </summary>
    void Instance_OnCountdownTimerComplete(object sender, string timer)
    {
        if (timer == kRandomSlidersBuffName)
        {
            Dictionary<string, float> targetSliders = new Dictionary<string, float>();

            foreach (KeyValuePair<string, BeatnikSlider> entry in BeatnikDataMgr.Instance.sliders)
            {
                targetSliders[entry.Key] = GetSliderValue(entry.Key, true);
            }

            var sliderLerpParams = new SliderLerpParams { targetSliders = targetSliders, totalTime = 1.0f, clearOverrideAtEnd = true };
            // StopCoroutine with a name only stops coroutines started with that name, which is why
            // the coroutine is started by name.
            StopCoroutine("LerpToSliders");
            StartCoroutine("LerpToSliders", sliderLerpParams);
        }
    }

    /// <summary>
    /// When the buff starts, new targets from 0 to 1 are saved to private data so LoadRandomSliders
    /// can restore them later, and the overrides are kept after a one-second blend.
    /// </summary>
    void Instance_OnCountdownTimerStarted(object sender, string timer)
    {
        if (timer == kRandomSlidersBuffName)
        {
            Dictionary<string, float> targetSliders = new Dictionary<string, float>();

            foreach (KeyValuePair<string, BeatnikSlider> entry in BeatnikDataMgr.Instance.sliders)
            {
                targetSliders[entry.Key] = UnityEngine.Random.Range(0.0f, 1.0f);
            }

            GetPrivateData().SetRandomizedSliders(targetSliders);

            var sliderLerpParams = new SliderLerpParams { targetSliders = targetSliders, totalTime = 1.0f, clearOverrideAtEnd = false };
            StopCoroutine("LerpToSliders");
            StartCoroutine("LerpToSliders", sliderLerpParams);
        }
    }

    private struct SliderLerpParams
    {
        public Dictionary<string, float> targetSliders;
        public float totalTime;
        public bool clearOverrideAtEnd;
    }

    /// <summary>
    /// Starts from the current values, overrides included, and each frame sets overrides to the
    /// blend at time / totalTime. At 0.25 s of 1 s each slider is 25 % of the way to its target.
    /// After the loop the exact targets are set or the overrides are cleared.
    /// </summary>
    private IEnumerator LerpToSliders(SliderLerpParams data)
    {
        runningRandomSliderCoroutine = true;
        float time = 0f;
        var startSliders = new Dictionary<string, float>();

        foreach (KeyValuePair<string, BeatnikSlider> entry in BeatnikDataMgr.Instance.sliders)
        {
            startSliders[entry.Key] = GetSliderValue(entry.Key);
        }
        while (time < data.totalTime)
        {
            StartBatch();
            foreach (KeyValuePair<string, float> kvp in data.targetSliders)
            {
                SetOverrideSliders(kvp.Key, Mathf.Lerp(startSliders[kvp.Key], data.targetSliders[kvp.Key], time / data.totalTime));
            }
            EndSliderBatch();
            // Time advances after waiting for the end of the frame, so the first step always uses
            // a blend of 0.
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        if (data.clearOverrideAtEnd)
        {
            ClearOverrideSliders();
        }
        else
        {
            StartBatch();
            foreach (KeyValuePair<string, float> kvp in data.targetSliders)
            {
                SetOverrideSliders(kvp.Key, data.targetSliders[kvp.Key]);
            }
            EndSliderBatch();
        }
        runningRandomSliderCoroutine = false;
    }

	/// <summary>
	/// Returns null until the over-the-air assets have finished loading. After that it looks the
	/// name up in the "character" assets and logs any name it cannot find.
	/// </summary>
	public static Texture2D GetTexture(BeatnikParts part, string name)
	{
		if (OTAAssetMgr.Instance.IsDone())
		{
			Texture2D texture = OTAAssetMgr.Instance.GetAsset<Texture2D>("character", name);
			if (texture == null)
			{
				BeatniksDebugMgr.Log("Unable to find texture " + name + " for part " + part);
			}
			return texture;
		}
		return null;
	}

    /// <summary>
    /// Checks saved accessories, ignoring overrides. Only an empty string counts as missing.
    /// </summary>
    public bool IsFullyDressed()
    {
        for (int acc = 0; acc < (int)BeatnikAccessories.NumAccessories; ++acc)
        {
            string accName = GetPublicData().GetAccessory((BeatnikAccessories)acc);
            if (accName == string.Empty)
            {
                return false;
            }
        }

        return true;
    }
}
