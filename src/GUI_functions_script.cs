/*
 * Drives the main menu scene: on first run it asks for a player name, and afterwards it shows a
 * base menu whose Race, Options, Rankings and Credits sections open as mutually exclusive toggles.
 * Choices are written to static fields of scene_manager_script (gameMode, track, diff, truck,
 * volumes, player_name), and this class shows or hides the matching wizard pages. The race wizard
 * goes mode, then track (training and single race) or difficulty (championship), then truck, then
 * the start page. Each step calls resetRace to hide every page before it shows its own. Rankings
 * are downloaded in a coroutine, parsed by scene_manager_script.XMLRanking and turned into prefab
 * rows in three scroll lists.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GUI_functions_script : MonoBehaviour
{
	public GameObject menuName;

	public GameObject menuBase;

	public GameObject[] panelToHide;

	public GameObject SPT_truck;

	public GameObject[] classementPanelToHide;

	public UIPanelManager wizard;

	public UIScrollList list1;

	public UIScrollList list2;

	public UIScrollList list3;

	public UIPanelBase panel1;

	public UIPanelBase panel2;

	public UIPanelBase panel3;

	/// <summary>
	/// Section toggles: each tog method flips its own flag and clears the other three, so at most
	/// one section is open at a time.
	/// </summary>
	private bool toggleRace;

	private bool toggleOptions;

	private bool toggleClassement;

	private bool toggleCredits;

	/// <summary>
	/// Track toggles: each trackSel method clears the other two, and every mode selector clears all
	/// three.
	/// </summary>
	private bool toggleTrack1;

	private bool toggleTrack2;

	private bool toggleTrack3;

	/// <summary>
	/// Mode toggles for training (gameMode 1), race (2) and championship (3).
	/// </summary>
	private bool toggleEntrainement;

	private bool toggleCourse;

	private bool toggleChampionnat;

	private bool toggletruck1;

	private bool toggletruck2;

	private string result;

	public TextAsset texte;

	public GameObject line_prefab;

	public GameObject line_prefabSmall;

	/// <summary>
	/// Row component reused for each ranking line while the lists are rebuilt.
	/// </summary>
	private prefab_ligne_script scptTemp;

	/// <summary>
	/// r, s and n hold the rank, score and name of the ranking row being built, and are set just
	/// before each fill call.
	/// </summary>
	public static int r;

	public static float s;

	private GameObject line;

	public GameObject truckPage;

	public GameObject trackPage;

	public GameObject startPage;

	public GameObject truckSelection;

	public GameObject trackSelection;

	public GameObject diffSelection;

	public GameObject panelVide1;

	public GameObject panelVide2;

	public GameObject panelVide3;

	public UIPanelTab tab1;

	public UIPanelTab tab2;

	public UIPanelTab tab3;

	public UIPanelTab raceTab1;

	public UIPanelTab raceTab2;

	public UIPanelTab raceTab3;

	public UIPanelTab truckTab1;

	public UIPanelTab truckTab2;

	public UISlider slider1;

	public UISlider slider2;

	public UISlider slider3;

	public UITextField textFld;

	public SpriteText msg;

	public SpriteText msgLoading;

	public AudioSource musiqueSource;

	private string textt;

	/// <summary>
	/// Both strings start empty rather than null, so OnGUI's TextField and validName's comparison
	/// always get a value.
	/// </summary>
	public GUI_functions_script()
	{
		result = string.Empty;
		textt = string.Empty;
	}

	public static string n = string.Empty;

	/// <summary>
	/// The immediate-mode field returns the edited text each frame and it is written back to textt,
	/// which is how typed characters persist; input is capped at 28 characters.
	/// </summary>
	public virtual void OnGUI()
	{
		if (menuName.active)
		{
			textt = UnityEngine.GUI.TextField(new Rect(100f, 230f, 215f, 20f), textt, 28);
		}
	}

	/// <summary>
	/// A saved name skips name entry: panels and the name menu are hidden and a greeting is shown.
	/// Without one, the base menu is hidden so that only name entry is visible. init runs first so
	/// every scene starts with a cleared selection.
	/// </summary>
	public virtual void Awake()
	{
		musiqueSource.volume = 1f * scene_manager_script.volumeGeneral;
		scene_manager_script.playZik1();
		init();
		if (PlayerPrefs.HasKey("Player Name"))
		{
			foreach (GameObject panel in panelToHide)
			{
				panel.SetActiveRecursively(false);
			}
			menuName.SetActiveRecursively(false);
			scene_manager_script.player_name = PlayerPrefs.GetString("Player Name");
			msg.Text = "Welcome - " + scene_manager_script.player_name;
		}
		else
		{
			menuBase.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// The general volume is reapplied every frame, so a moved slider takes effect on the next
	/// frame.
	/// </summary>
	public virtual void Update()
	{
		musiqueSource.volume = 1f * scene_manager_script.volumeGeneral;
	}

	public virtual void loadGame()
	{
		scene_manager_script.loadingOn();
		Application.LoadLevel("game_manager");
	}

	/// <summary>
	/// Pressing the button again closes the section. SPT_truck is hidden while any section is open,
	/// and updateRace returns the wizard to mode selection.
	/// </summary>
	public virtual void togRace()
	{
		toggleRace = !toggleRace;
		toggleOptions = false;
		toggleClassement = false;
		toggleCredits = false;
		if (toggleRace)
		{
			SPT_truck.active = false;
			updateRace();
		}
		else
		{
			SPT_truck.active = true;
		}
	}

	public virtual void togOpt()
	{
		toggleOptions = !toggleOptions;
		toggleRace = false;
		toggleClassement = false;
		toggleCredits = false;
		if (toggleOptions)
		{
			SPT_truck.active = false;
			// The sliders are set from the current global volumes so they match before the user
			// moves them.
			slider1.Value = scene_manager_script.volumeGeneral;
			slider2.Value = scene_manager_script.volumeMusique;
			slider3.Value = scene_manager_script.volumeFx;
		}
		else
		{
			SPT_truck.active = true;
		}
	}

	public virtual void togClass()
	{
		toggleClassement = !toggleClassement;
		toggleOptions = false;
		toggleRace = false;
		toggleCredits = false;
		if (toggleClassement)
		{
			SPT_truck.active = false;
			// The rankings load asynchronously, and the lists fill only once the download has
			// finished.
			StartCoroutine(updateClassement());
		}
		else
		{
			SPT_truck.active = true;
		}
	}

	public virtual void togCred()
	{
		toggleCredits = !toggleCredits;
		toggleOptions = false;
		toggleClassement = false;
		toggleRace = false;
		if (toggleCredits)
		{
			SPT_truck.active = false;
		}
		else
		{
			SPT_truck.active = true;
		}
	}

	/// <summary>
	/// Pressing the same mode again turns it off and sets gameMode to 0. In either case the race
	/// tabs and the track and truck toggles are cleared, so a mode change needs fresh choices.
	/// </summary>
	public virtual void trainingSel()
	{
		toggleEntrainement = !toggleEntrainement;
		toggleCourse = false;
		toggleChampionnat = false;
		if (toggleEntrainement)
		{
			resetRace();
			trackSelection.SetActiveRecursively(true);
			trackPage.SetActiveRecursively(true);
			scene_manager_script.gameMode = 1;
		}
		else
		{
			resetRace();
			scene_manager_script.gameMode = 0;
		}
		raceTab1.Value = false;
		raceTab2.Value = false;
		raceTab3.Value = false;
		toggleTrack3 = false;
		toggleTrack2 = false;
		toggleTrack1 = false;
		toggletruck1 = false;
		toggletruck2 = false;
	}

	public virtual void raceSel()
	{
		toggleEntrainement = false;
		toggleCourse = !toggleCourse;
		toggleChampionnat = false;
		if (toggleCourse)
		{
			resetRace();
			trackSelection.SetActiveRecursively(true);
			trackPage.SetActiveRecursively(true);
			scene_manager_script.gameMode = 2;
		}
		else
		{
			resetRace();
			scene_manager_script.gameMode = 0;
		}
		raceTab1.Value = false;
		raceTab2.Value = false;
		raceTab3.Value = false;
		toggleTrack3 = false;
		toggleTrack2 = false;
		toggleTrack1 = false;
		toggletruck1 = false;
		toggletruck2 = false;
	}

	/// <summary>
	/// Championship skips track selection and goes straight to difficulty. Like the other modes it
	/// clears the track and truck toggles.
	/// </summary>
	public virtual void championSel()
	{
		toggleEntrainement = false;
		toggleCourse = false;
		toggleChampionnat = !toggleChampionnat;
		if (toggleChampionnat)
		{
			resetRace();
			diffSelection.SetActiveRecursively(true);
			scene_manager_script.gameMode = 3;
		}
		else
		{
			resetRace();
			scene_manager_script.gameMode = 0;
		}
		raceTab1.Value = false;
		raceTab2.Value = false;
		raceTab3.Value = false;
		toggleTrack3 = false;
		toggleTrack2 = false;
		toggleTrack1 = false;
		toggletruck1 = false;
		toggletruck2 = false;
	}

	/// <summary>
	/// Selecting hides the track list and lets validTrack pick the next page from gameMode.
	/// Deselecting goes back to the track list and sets track to 0. The truck tabs are cleared in
	/// both cases.
	/// </summary>
	public virtual void trackSel1()
	{
		toggleTrack3 = false;
		toggleTrack2 = false;
		toggleTrack1 = !toggleTrack1;
		if (toggleTrack1)
		{
			trackSelection.SetActiveRecursively(false);
			scene_manager_script.track = 1;
			validTrack();
		}
		else
		{
			resetRace();
			raceTab1.Value = false;
			trackSelection.SetActiveRecursively(true);
			trackPage.SetActiveRecursively(true);
			scene_manager_script.track = 0;
		}
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	/// <summary>
	/// Same as trackSel1, for track 2.
	/// </summary>
	public virtual void trackSel2()
	{
		toggleTrack3 = false;
		toggleTrack2 = !toggleTrack2;
		toggleTrack1 = false;
		if (toggleTrack2)
		{
			trackSelection.SetActiveRecursively(false);
			scene_manager_script.track = 2;
			validTrack();
		}
		else
		{
			resetRace();
			raceTab2.Value = false;
			trackSelection.SetActiveRecursively(true);
			trackPage.SetActiveRecursively(true);
			scene_manager_script.track = 0;
		}
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	/// <summary>
	/// Same as trackSel1, for track 3.
	/// </summary>
	public virtual void trackSel3()
	{
		toggleTrack3 = !toggleTrack3;
		toggleTrack2 = false;
		toggleTrack1 = false;
		if (toggleTrack3)
		{
			trackSelection.SetActiveRecursively(false);
			scene_manager_script.track = 3;
			validTrack();
		}
		else
		{
			resetRace();
			raceTab3.Value = false;
			trackSelection.SetActiveRecursively(true);
			trackPage.SetActiveRecursively(true);
			scene_manager_script.track = 0;
		}
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	/// <summary>
	/// Not a toggle: it stores difficulty 1 and always moves on to truck selection with both truck
	/// tabs cleared.
	/// </summary>
	public virtual void diffSel1()
	{
		scene_manager_script.diff = 1;
		resetRace();
		truckSelection.SetActiveRecursively(true);
		truckPage.SetActiveRecursively(true);
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	public virtual void diffSel2()
	{
		scene_manager_script.diff = 2;
		resetRace();
		truckSelection.SetActiveRecursively(true);
		truckPage.SetActiveRecursively(true);
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	public virtual void diffSel3()
	{
		scene_manager_script.diff = 3;
		resetRace();
		truckSelection.SetActiveRecursively(true);
		truckPage.SetActiveRecursively(true);
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	/// <summary>
	/// Selecting shows the start page with truck 1 stored. Deselecting goes back to the truck list
	/// and sets truck to 0.
	/// </summary>
	public virtual void truckSel1()
	{
		toggletruck1 = !toggletruck1;
		toggletruck2 = false;
		if (toggletruck1)
		{
			truckSelection.SetActiveRecursively(false);
			startPage.SetActiveRecursively(true);
			scene_manager_script.truck = 1;
		}
		else
		{
			resetRace();
			truckSelection.SetActiveRecursively(true);
			truckPage.SetActiveRecursively(true);
			scene_manager_script.truck = 0;
		}
	}

	/// <summary>
	/// Same as truckSel1, for truck 2.
	/// </summary>
	public virtual void truckSel2()
	{
		toggletruck2 = !toggletruck2;
		toggletruck1 = false;
		if (toggletruck2)
		{
			truckSelection.SetActiveRecursively(false);
			startPage.SetActiveRecursively(true);
			scene_manager_script.truck = 2;
		}
		else
		{
			resetRace();
			truckSelection.SetActiveRecursively(true);
			truckPage.SetActiveRecursively(true);
			scene_manager_script.truck = 0;
		}
	}

	/// <summary>
	/// Shows a loading message and suspends until the rankings request completes. On error only the
	/// message changes and the lists keep their old rows. On success it waits one more frame and
	/// rebuilds the rows only if the rankings section is still open. The wizard panel and the
	/// scrolling run either way.
	/// </summary>
	public virtual IEnumerator updateClassement()
	{
		bool breaking = false;
		msgLoading.Text = "Loading ...";
		msgLoading.active = true;
		if (!breaking)
		{
			WWW download = new WWW(scene_manager_script.scoreServer + "/apis/wapitruck.php?action=getranks");
			yield return download;
			if (download.error != null)
			{
				msgLoading.Text = "Loading fail.";
			}
			else
			{
				msgLoading.active = false;
				result = download.text;
				yield return null;
				if (toggleClassement)
				{
					// The panels in classementPanelToHide are activated while rows are added and
					// hidden again once all three lists are built.
					foreach (GameObject panel in classementPanelToHide)
					{
						panel.SetActiveRecursively(true);
					}
					// XMLRanking fills rankName1..3 and rankScore1..3, with the name and score at
					// the same index belonging together. Scores go through float.Parse, which
					// throws on text that isn't a number.
					scene_manager_script.XMLRanking(result);
					// Clearing first stops rows from piling up when the section is reopened.
					list1.ClearList(true);
					for (int i = 0; i < scene_manager_script.rankName1.length; i++)
					{
						// Ranks are 1-based, so index 0 becomes rank 1.
						r = i + 1;
						n = (string)scene_manager_script.rankName1[i];
						s = float.Parse((string)scene_manager_script.rankScore1[i]);
						line = (GameObject)UnityEngine.Object.Instantiate(line_prefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
						scptTemp = line.GetComponent<prefab_ligne_script>();
						scptTemp.fill(r, n, s);
						list1.AddItem(line);
					}
					list2.ClearList(true);
					for (int i = 0; i < scene_manager_script.rankName2.length; i++)
					{
						r = i + 1;
						n = (string)scene_manager_script.rankName2[i];
						s = float.Parse((string)scene_manager_script.rankScore2[i]);
						line = (GameObject)UnityEngine.Object.Instantiate(line_prefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
						scptTemp = line.GetComponent<prefab_ligne_script>();
						scptTemp.fill(r, n, s);
						list2.AddItem(line);
					}
					list3.ClearList(true);
					for (int i = 0; i < scene_manager_script.rankName3.length; i++)
					{
						r = i + 1;
						n = (string)scene_manager_script.rankName3[i];
						s = float.Parse((string)scene_manager_script.rankScore3[i]);
						line = (GameObject)UnityEngine.Object.Instantiate(line_prefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
						scptTemp = line.GetComponent<prefab_ligne_script>();
						scptTemp.fill(r, n, s);
						list3.AddItem(line);
					}
					foreach (GameObject panel in classementPanelToHide)
					{
						panel.SetActiveRecursively(false);
					}
				}
				// Shows the first ranking panel. Each list is scrolled to its end and then back to
				// the top, leaving it at the top.
				wizard.BringIn(0);
				list1.ScrollListTo(1f);
				list2.ScrollListTo(1f);
				list3.ScrollListTo(1f);
				list1.ScrollListTo(0f);
				list2.ScrollListTo(0f);
				list3.ScrollListTo(0f);
			}
		}
	}

	/// <summary>
	/// Does the same end-then-top scroll, but only for the list whose panel is currently shown.
	/// </summary>
	public virtual void updateList()
	{
		if (panel1 == wizard.CurrentPanel)
		{
			list1.ScrollListTo(1f);
			list1.ScrollListTo(0f);
		}
		if (panel2 == wizard.CurrentPanel)
		{
			list2.ScrollListTo(1f);
			list2.ScrollListTo(0f);
		}
		if (panel3 == wizard.CurrentPanel)
		{
			list3.ScrollListTo(1f);
			list3.ScrollListTo(0f);
		}
	}

	/// <summary>
	/// Returns the wizard to its initial state: all pages hidden, panelVide1..3 hidden, and every
	/// mode, track and truck toggle and tab cleared. gameMode is left unchanged.
	/// </summary>
	public virtual void updateRace()
	{
		resetRace();
		toggleEntrainement = false;
		toggleCourse = false;
		toggleChampionnat = false;
		toggleTrack3 = false;
		toggleTrack2 = false;
		toggleTrack1 = false;
		toggletruck1 = false;
		toggletruck2 = false;
		panelVide1.SetActiveRecursively(false);
		panelVide2.SetActiveRecursively(false);
		panelVide3.SetActiveRecursively(false);
		tab1.Value = false;
		tab2.Value = false;
		tab3.Value = false;
		raceTab1.Value = false;
		raceTab2.Value = false;
		raceTab3.Value = false;
		truckTab1.Value = false;
		truckTab2.Value = false;
	}

	/// <summary>
	/// Hides all six wizard pages. Callers must call it before showing their own page, because
	/// calling it afterwards would hide that page too.
	/// </summary>
	public virtual void resetRace()
	{
		truckPage.SetActiveRecursively(false);
		trackPage.SetActiveRecursively(false);
		startPage.SetActiveRecursively(false);
		truckSelection.SetActiveRecursively(false);
		trackSelection.SetActiveRecursively(false);
		diffSelection.SetActiveRecursively(false);
	}

	/// <summary>
	/// gameMode 0 does nothing. Training (1) skips difficulty and goes straight to truck selection.
	/// Any other mode shows difficulty selection without a reset.
	/// </summary>
	public virtual void validTrack()
	{
		if (scene_manager_script.gameMode != 0)
		{
			if (scene_manager_script.gameMode == 1)
			{
				resetRace();
				truckSelection.SetActiveRecursively(true);
				truckPage.SetActiveRecursively(true);
			}
			else
			{
				diffSelection.SetActiveRecursively(true);
			}
		}
	}

	/// <summary>
	/// Stores the value both in the global and in PlayerPrefs under "general". Update applies it to
	/// the music on the next frame.
	/// </summary>
	public virtual void updateSlider1()
	{
		scene_manager_script.volumeGeneral = slider1.Value;
		PlayerPrefs.SetFloat("general", slider1.Value);
	}

	/// <summary>
	/// Same pattern for music volume, under the "musique" key.
	/// </summary>
	public virtual void updateSlider2()
	{
		scene_manager_script.volumeMusique = slider2.Value;
		PlayerPrefs.SetFloat("musique", slider2.Value);
	}

	/// <summary>
	/// Same pattern for effects volume, under the "fx" key.
	/// </summary>
	public virtual void updateSlider3()
	{
		scene_manager_script.volumeFx = slider3.Value;
		PlayerPrefs.SetFloat("fx", slider3.Value);
	}

	/// <summary>
	/// Shared ending of name entry: shows the base menu, hides name entry and the section panels,
	/// and greets the player.
	/// </summary>
	public virtual void launchMenu()
	{
		menuBase.SetActiveRecursively(true);
		foreach (GameObject gameObject in panelToHide)
		{
			gameObject.SetActiveRecursively(false);
		}
		menuName.SetActiveRecursively(false);
		msg.Text = "Welcome - " + scene_manager_script.player_name;
	}

	/// <summary>
	/// An empty name is ignored. Any other text, including spaces only, is saved and opens the
	/// menu.
	/// </summary>
	public virtual void validName()
	{
		if (textt != string.Empty)
		{
			PlayerPrefs.SetString("Player Name", textt);
			scene_manager_script.player_name = textt;
			launchMenu();
		}
	}

	/// <summary>
	/// Deletes the stored name and email and reloads a menu scene chosen by plateforme (0 or any
	/// other value). That scene's Awake then finds no name and shows name entry.
	/// </summary>
	public virtual void decoName()
	{
		PlayerPrefs.DeleteKey("Player Name");
		PlayerPrefs.DeleteKey("email");
		scene_manager_script.player_name = string.Empty;
		if (scene_manager_script.plateforme == 0)
		{
			Application.LoadLevel("GUI_menu 1");
		}
		else
		{
			Application.LoadLevel("GUI_menu 2");
		}
	}

	/// <summary>
	/// Clears every race choice to 0 and sets playersPts to six zero entries.
	/// </summary>
	public virtual void init()
	{
		scene_manager_script.truck = 0;
		scene_manager_script.gameMode = 0;
		scene_manager_script.track = 0;
		scene_manager_script.diff = 0;
		scene_manager_script.champTrack = 0;
		scene_manager_script.playersPts = new UnityScript.Lang.Array(0, 0, 0, 0, 0, 0);
	}

	/// <summary>
	/// ExternalCall asks the hosting web page to run its "ouvrir" function with a fixed address;
	/// link2 to link5 do the same with other addresses.
	/// </summary>
	public virtual void link1()
	{
		Application.ExternalCall("ouvrir", "http://corporate.northwind.example");
	}

	public virtual void link2()
	{
		Application.ExternalCall("ouvrir", "http://www.gamestudio.example");
	}

	public virtual void link3()
	{
		Application.ExternalCall("ouvrir", "http://www.northwind.example");
	}

	public virtual void link4()
	{
		Application.ExternalCall("ouvrir", "http://racing.northwind.example");
	}

	public virtual void link5()
	{
		Application.ExternalCall("ouvrir", "itms-apps://ax.search.itunes.apple.com/WebObjects/MZSearch.woa/wa/search?media=software&term=Northwind%20SAS");
	}
}
