using UnityEngine;

/// <summary>
/// Inventory and skill menu controller. Also holds the colour tags used by the gear comparisons
/// and the animation names whose skill windows take the skills of each slot group.
/// </summary>
public class InventoryManager : MonoBehaviour {

	/// <summary>
	/// Animations whose skill windows get pData's skill slots, one array per group of four: neutral
	/// 0-3, combo 4-7, air 8-11. The first listed animation present in the controller supplies the
	/// allowed skills of its group.
	/// </summary>
	public static string[] neutralSkills = new string[] { "IdleRun" };
	public static string[] comboSkills = new string[] { "combo1", "combo2", "combo3" };
	public static string[] airSkills = new string[] { "Subida", "subida", "Bajada", "bajada", "Bajada2", "Caida", "Caida2", "doublejump", "aircombo1", "aircombo2", "aircombo3" };

	/// <summary>
	/// "[-]" pops back to the label's own colour.
	/// </summary>
	private const string neutralColor = "[-]";
	private const string betterColor = "[00FF00]";
	private const string worseColor = "[FF0000]";

	public float scrollSpeed = 0.2f;

	/// <summary>
	/// The page tabs, at the indexes LevelEnemies.startMenuIn names (2 items, 4 map).
	/// </summary>
	public GameObject[] pages;

	private UIScrollBar scroll;

	/// <summary>
	/// Green when the new value is higher, red when lower, the neutral tag when equal, so (0, 0)
	/// closes a coloured value.
	/// </summary>
	public static string GetColor(float oldValue, float newValue) {
		return GetColor(oldValue, newValue, neutralColor);
	}

	public static string GetColor(float oldValue, float newValue, string defaultTag) {
		if (newValue > oldValue)
			return betterColor;
		if (newValue < oldValue)
			return worseColor;
		return defaultTag;
	}

	/// <summary>
	/// While a scroll bar is registered the triggers scroll it, so they cannot also move between
	/// pages.
	/// </summary>
	public bool TriggerNavigationAvailable {
		get { return scroll == null; }
	}

	public void SetScroll(UIScrollBar newScroll) {
		scroll = newScroll;
	}

	/// <summary>
	/// Opens on the page startMenuIn asks for (the first when 0) and clears it, and ends a
	/// tutorial that sent the player here, as the map key waits for both to be 0 again.
	/// </summary>
	void OnEnable() {
		LevelEnemies lvlEnemies = LevelEnemies.GetLevelEnemies();
		UICamera.selectedObject = pages[lvlEnemies.startMenuIn];
		lvlEnemies.startMenuIn = 0;
		lvlEnemies.tutorial = 0;
	}

	/// <summary>
	/// Same step as MemoryReader: fixed time, since the menu runs with the game paused, and scaled
	/// by the bar size so long lists scroll at the same visible speed.
	/// </summary>
	void Update() {
		if (scroll != null && scroll.barSize < 1) {
			if (InputManager.PadLTriggerPressed(PressStyle.ANY))
				scroll.value -= Time.fixedDeltaTime * scrollSpeed * scroll.barSize;
			if (InputManager.PadRTriggerPressed(PressStyle.ANY))
				scroll.value += Time.fixedDeltaTime * scrollSpeed * scroll.barSize;
		}
	}
}
