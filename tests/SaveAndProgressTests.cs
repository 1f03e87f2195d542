using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Drarivan;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Save data and its repair, tutorials, missions, settings and presents, through the game's own entry points on the
/// few island objects each path needs (built here as the island scene holds them).
/// </summary>
public class SaveAndProgressTests : IDisposable
{
	const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	readonly GameObject m_Scene = new GameObject("SaveAndProgressScene");
	readonly ItemListParam m_Items;

	public SaveAndProgressTests()
	{
		string dir = Path.Combine(Path.GetTempPath(), "SaveAndProgressTests-" + Guid.NewGuid().ToString("N"));
		EngineLoop.LogOutput = null;
		EngineLoop.SetDataFolder(Path.Combine(dir, "persistent"), Path.Combine(dir, "PlayerPrefs.txt"));
		m_Items = Table<ItemListParam>(Enumerable.Range(0, (int)ItemListCount.N).Select(i => new ItemListParam.InnerClass { ObjectId = i, ObjectName = (ItemList)i }).ToArray());
		var game = Child(m_Scene, "Game");
		Make<GameController>(g => { g.m_ItemList = m_Items; g.m_ItemPriceListParam = Table<ItemPriceList>(new ItemPriceList.InnerClass[0]); g.m_Game = game; });
		Make<PlayerController>(p => { p.m_ItemList = m_Items; p.m_LvController = Table<LevelController>(new LevelController.InnerClass[0]); });
		Make<MapController>();
		if (FunctionController.I == null) Child(m_Scene, "FunctionController", typeof(FunctionController));
	}

	public void Dispose()
	{
		Object.DestroyImmediate(m_Scene);
	}

	// ---- 36 settings

	[Fact]
	public void ConfigSwitchesStoreTheSoundFlagsAndTheSoundPlaysByThem()
	{
		EngineLoop.RegisterResource("Prefabs/Sound/BGM", () => new GameObject("BGM", typeof(AudioSource)));
		if (EL_Singleton<SoundManager>.GetInstance() == null) Child(m_Scene, "SoundManager", typeof(SoundManager));
		var sound = EL_Singleton<SoundManager>.GetInstance();
		PrefsAccessor.SetUseBGM(true);
		PrefsAccessor.SetUseSE(true);
		var config = Make<ConfigDialog>(c =>
		{
			foreach (var f in new[] { "m_SEButton", "m_SEButtonUS", "m_BGMButton", "m_BGMButtonUS" })
			{
				var button = Child(c.gameObject, f).AddComponent<OnOffButton>();
				button.m_ButtonType = f.StartsWith("m_SE") ? OnOffButton.ButtonType.SE : OnOffButton.ButtonType.BGM;
				button.m_Button = Child(button.gameObject, "Knob").AddComponent<exSprite>();
				button.m_OnGroup = Child(button.gameObject, "On");
				button.m_OffGroup = Child(button.gameObject, "Off");
				button.On();
				typeof(ConfigDialog).GetField(f).SetValue(c, button);
			}
		});
		Func<string, ButtonManager> press = name => Child(m_Scene, name).AddComponent<ButtonManager>();
		sound.PlayBGM(BGMClips.BGM_Game);
		Assert.False(sound.getCurrentBGM().GetComponent<AudioSource>().mute);

		config.ButtonReleased(press("BGMButton"));
		config.ButtonReleased(press("SEButton"));
		Assert.False(PrefsAccessor.GetUseBGM());
		Assert.False(PrefsAccessor.GetUseSE());
		Assert.True(sound.getCurrentBGM().GetComponent<AudioSource>().mute);

		config.ButtonReleased(press("BGMButton"));
		Assert.True(PrefsAccessor.GetUseBGM());
		Assert.False(sound.getCurrentBGM().GetComponent<AudioSource>().mute);
	}

	// ---- helpers

	static T Table<T>(Array rows) where T : ScriptableObject
	{
		var table = ScriptableObject.CreateInstance<T>();
		typeof(T).GetField("m_Param", ALL).SetValue(table, rows);
		typeof(T).GetMethod("OnEnable", ALL)?.Invoke(table, null);
		return table;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A scene object of the island: its fields set before it wakes; its Start and Update do not run.
	T Make<T>(Action<T> init = null) where T : MonoBehaviour
	{
		var go = Child(m_Scene, typeof(T).Name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		init?.Invoke(c);
		go.SetActive(true);
		c.enabled = false;
		return c;
	}
}
