/*
 * Base component for placeable weapons. Awake builds a select trigger, a kinematic rigidbody and a
 * range-detector child, then calls the virtual Init. Builded turns the range detector on and off,
 * so targets are detected only while the weapon is built. Material swaps show placement and
 * disabled states. WeaponParameter and WeaponParams hold the values, level growth, combine and
 * price arithmetic, and GetSaveData copies them out.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

[DisallowMultipleComponent]
public class Weapon : MonoBehaviour
{
	[System.Serializable]
	public class SaveData
	{
		public string Name;
		public SerializableVector3 Position;
		public SerializableQuaternion Rotation;
		public WeaponParams Params;
	}

	public string Name = string.Empty;
	[SerializeField]
	protected Transform m_base;
	public WeaponParams Params;
	public string ShotSoundName;
	[System.NonSerialized]
	public Collider2D Collider;
	[System.NonSerialized]
	public Rigidbody2D Rigidbody2D;

	public bool AvailableInStore = false;

	public bool Builded
	{
		get
		{
			return m_builded;
		}
		set
		{
			// Callbacks run only on a real change. Awake's assignment of false equals the default,
			// so OnDestruct does not run before Range exists.
			if (value != m_builded)
			{
				m_builded = value;
				if (m_builded)
					OnBuild();
				else
					OnDestruct();
			}
		}
	}
	private bool m_builded;


	/// <summary>
	/// Keyed by renderer name; two child renderers with the same name make Dictionary.Add throw.
	/// </summary>
	private Dictionary<string, Material[]> m_defaultMaterials = new Dictionary<string, Material[]>();

	/// <summary>
	/// These three materials are static, shared by all weapons and loaded from Resources once.
	/// </summary>
	private static Material m_allowMaterial = null;

	private static Material m_disallowMaterial = null;

	private static Material m_disabledMaterial = null;

	protected Animator Animator;
	protected RangeDetector Range;
	private MeshRenderer[] m_renderers;

	void OnValidate()
	{
	}

	public virtual void Awake()
	{
		this.Animator = GetComponent<Animator>();
		this.Collider = GetComponent<Collider2D>();
		Builded = false;
		GameController.OnRestartLevel += OnRestartLevel;

		// Order matters: Range must exist before Init, which sets its radius, and before Builded
		// can later switch it on.
		this.CreateSelectCollider();
		InitGlowMaterials();
		CreateRigidbody2D();
		CreateRangeDetector();
		Init();
	}

	protected virtual void Init()
	{
		Range.SetRadius(Params.GetParameter(ParameterType.ActivationRange));
	}

	private void CreateRangeDetector()
	{
		GameObject range = new GameObject("Range");
		range.transform.SetParent(this.transform, false);
		// Range child starts inactive and is switched on only by OnBuild.
		range.layer = LayerMask.NameToLayer("Ignore Raycast");
		Range = range.AddComponent<RangeDetector>();
		Range.gameObject.SetActive(false);
		Range.OnRangeTriggerEnter += this.OnTarget;
		Range.OnRangeTriggerExit += this.OnLostTarget;
	}

	void CreateSelectCollider()
	{
		GameObject selectCollider = new GameObject("SelectCollider");
		selectCollider.transform.SetParent(this.transform, false);
		selectCollider.layer = LayerMask.NameToLayer("SelectCollider");
		CircleCollider2D circleCollider = selectCollider.AddComponent<CircleCollider2D>();
		circleCollider.radius = 1f;
		circleCollider.isTrigger = true;
	}

	void CreateRigidbody2D()
	{
		Rigidbody2D = gameObject.AddComponent<Rigidbody2D>();
		// Kinematic, so forces and gravity do not move the weapon.
		Rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
		Rigidbody2D.simulated = true;
	}

	void InitGlowMaterials()
	{
		if (m_allowMaterial == null)
			m_allowMaterial = Resources.Load("Materials/WeaponPlaceAllowMaterial", typeof(Material)) as Material;
		if (m_disallowMaterial == null)
			m_disallowMaterial = Resources.Load("Materials/WeaponPlaceDisallowMaterial", typeof(Material)) as Material;
		if (m_disabledMaterial == null)
			m_disabledMaterial = Resources.Load("Materials/WeaponPlaceDisabledMaterial", typeof(Material)) as Material;

		m_renderers = transform.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mr in m_renderers)
		{
			m_defaultMaterials.Add(mr.name, mr.sharedMaterials);
		}
	}

	void OnDestroy()
	{
		GameController.OnRestartLevel -= OnRestartLevel;
	}

	public Vector3 GetBaseOffset()
	{
		if (m_base == null)
		{
			// Without a base, the result is Vector3.one rather than zero.
			return Vector3.one;
		}
		return m_base.localPosition;
	}

	protected virtual void OnBuild()
	{
		Range.gameObject.SetActive(true);
	}

	protected virtual void OnDestruct()
	{
		Range.gameObject.SetActive(false);
	}

	protected virtual void OnTarget(Rigidbody2D o)
	{
	}

	protected virtual void OnLostTarget(Rigidbody2D o)
	{
	}

	protected virtual void OnRestartLevel()
	{
		// Reactivates the weapon even if it had been switched off, then restores its original
		// materials.
		gameObject.SetActive(true);
		ResetColor();
	}

	public void SetDisabledColor()
	{
		SetMaterial(m_disabledMaterial);
	}

	public void SetAllowColor()
	{
		SetMaterial(m_allowMaterial);
	}

	public void SetDisallowColor()
	{
		SetMaterial(m_disallowMaterial);
	}

	public void ResetColor()
	{
		foreach (MeshRenderer mr in m_renderers)
		{
			// Restores the shared arrays recorded in InitGlowMaterials, looked up by renderer
			// name.
			if (m_defaultMaterials[mr.name] != null)
				mr.materials = m_defaultMaterials[mr.name];
		}
	}

	void SetMaterial(Material mat)
	{
		foreach (MeshRenderer mr in m_renderers)
		{
			// Every material slot of the renderer gets the same material, keeping the slot count.
			Material[] materials = new Material[mr.sharedMaterials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i] = mat;
			}
			mr.materials = materials;
		}
	}

	public Weapon.SaveData GetSaveData()
	{
		// Uses the GameObject's name rather than the Name field, and deep-copies Params so later
		// changes do not alter the saved data.
		return new SaveData()
		{
			Name = this.name,
			Position = this.transform.position,
			Rotation = this.transform.rotation,
			Params = new WeaponParams(Params)
		};
	}
}

[System.Serializable]
public class WeaponParameter
{
	public ParameterType Type;
	public ObscuredFloat Value;

	public WeaponParameter()
	{
	}

	public WeaponParameter(ParameterType t, float v)
	{
		Type = t;
		Value = v;
	}

	public WeaponParameter(WeaponParameter p)
	{
		this.Type = p.Type;
		this.Value = p.Value;
	}
}

[System.Serializable]
public class WeaponParams
{
	public ObscuredInt Price;
	public ObscuredInt Gears;
	public ObscuredInt Level = 0;
	public ObscuredInt MaxLevel = 20;
	public ObscuredInt Experience;
	public ObscuredInt Grade;

	[EnumFlags]
	public WeaponSurface.SurfaceType Surfaces;

	[Space(10)]
	public List<WeaponParameter> Parameters;

	/// <summary>
	/// Growth per level for each listed parameter; CooldownTime shrinks by 5% per level, and
	/// unlisted parameters never scale.
	/// </summary>
	public static Dictionary<ParameterType, float> ParametersLevelCoeff = new Dictionary<ParameterType, float>
	{
		{ ParameterType.Damage, .3f },
		{ ParameterType.Ranged_MaxShots, .08f},
		{ ParameterType.CooldownTime, -.05f },
		{ ParameterType.Force, .09f },
		{ ParameterType.UseCount, .05f},
		{ ParameterType.ActivationRange, .05f}
	};

	public WeaponParams()
	{
		Parameters = new List<WeaponParameter>();
	}

	public WeaponParams(WeaponParams c)
	{
		Price = c.Price;
		Gears = c.Gears;
		Level = c.Level;
		MaxLevel = c.MaxLevel;
		Experience = c.Experience;
		Grade = c.Grade;
		Surfaces = c.Surfaces;
		// Each parameter is copied, so the two WeaponParams do not share parameter objects.
		Parameters = c.Parameters.ConvertAll(x => new WeaponParameter(x));
	}

	public int GetLevelExp(int l)
	{
		if (l > MaxLevel)
			l = MaxLevel;
		// Experience needed is floor((l / (0.15 − Grade/40))²), e.g. Grade 0 and l 3 gives 3/0.15
		// = 20, so 400; Grade 2 gives 3/0.1 = 30, so 900.
		var result = Mathf.FloorToInt(Mathf.Pow((l) / (0.15f - Grade / 40f), 2));
		return result;
	}

	public int GetCurrentLevelExp()
	{
		return GetLevelExp(this.Level);
	}

	public int GetNextLevelExp()
	{
		return GetLevelExp(this.Level + 1);
	}

	public int GetLevelByExperience(int exp)
	{
		// Inverse of GetLevelExp, e.g. Grade 0 and 400 experience gives 0.15×20 = 3, capped at
		// MaxLevel.
		var result = Mathf.FloorToInt((0.15f - Grade / 40f) * Mathf.Sqrt(exp));
		if (result > MaxLevel)
			result = MaxLevel;
		return result;
	}

	public float GetParameter(ParameterType t)
	{
		// A missing parameter logs an error and reads as 0.
		WeaponParameter p = this.Parameters.Find(a => a.Type == t);
		if (p == null)
		{
			Debug.LogError("Not found parameter " + t.ToString());
			return 0f;
		}
		return p.Value;
	}

	public float GetParameterValueForLevel(ParameterType type, int l)
	{
		if (this.Parameters.Exists(x => x.Type == type) == false)
		{
			Debug.LogError("Doesn't have such parameter: " + type);
			return 0;
		}
		float root = this.Parameters.Find(x => x.Type == type).Value;
		if (!ParametersLevelCoeff.ContainsKey(type))
			return root;
		float k = ParametersLevelCoeff[type];
		// Scales from the current Level, e.g. Damage 10 at level 2 gives 10×1.3² = 16.9 at level
		// 4, and CooldownTime 2 gives 2×0.95 = 1.9 one level up.
		var value = root * Mathf.Pow((1 + k), l - this.Level);
		return value;
	}

	public int GetExperinceWithCombine(WeaponParams p)
	{
		// Gain is 35 + 12·G² + 13·L·G of the consumed weapon, e.g. Grade 1 and Level 2 gives 35 +
		// 12 + 26 = 73.
		return Mathf.FloorToInt(this.Experience + 35 + p.Grade * p.Grade * 12 + p.Level * p.Grade * 13);
	}

	public int GetCombinePrice(WeaponParams p)
	{
		int e = GetExperinceWithCombine(p) - this.Experience;
		// Price from the gain e: with e = 73, (0.13×73)² ≈ 90.06, plus 949, floors to 1039.
		var result = Mathf.FloorToInt(Mathf.Pow(0.13f * e, 2) + 13 * e);
		return result;
	}

	public int GetSellPrice()
	{
		// E.g. Grade 2 and Level 3 gives 4×215 + 3×2×105 = 860 + 630 = 1490.
		var result = Mathf.CeilToInt(Grade * Grade * 215 + Level * Grade * 105);
		return result;
	}

	public void Combine(WeaponParams p)
	{
		this.Experience = GetExperinceWithCombine(p);
		// Parameters are rescaled before Level is updated, because GetParameterValueForLevel
		// scales from the current Level.
		var newLevel = GetLevelByExperience(this.Experience);
		foreach (var param in Parameters)
		{
			if (ParametersLevelCoeff.ContainsKey(param.Type))
				param.Value = GetParameterValueForLevel(param.Type, newLevel);
		}
		this.Level = newLevel;
	}
}
