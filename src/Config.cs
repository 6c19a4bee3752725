/*
 * Holds game-wide settings in one static class. It mixes compile-time constants for build flags,
 * rule tuning and grid size with a few static fields that can change at run time. It also holds
 * shared text and button parameters. The static constructor builds the FTextParams objects once,
 * before Config is first used.
 */
using UnityEngine;

public static class Config
{
	/// <summary>
	/// Static rather than const, so these two flags can be changed while the game runs.
	/// </summary>
	public static bool SWIPE_MODE_THREES = false;
	public static bool FULL_VERSION = true;
	
    // Build flags
    public const bool PUBLISH = true;
    /// <summary>
    /// Const flags are fixed at build time and can only change by rebuilding.
    /// </summary>
    public const bool PROD = true;
    public const bool PROD_LOGS = false;
    public const bool BETA_TESTS = true;
	
    // Game setup
    public const int APP_VERSION = 1;
	public const int KILLS_FOR_MINI_BOSS = 20;
	public const int KILLS_FOR_BIG_BOSS = 60;
	public const float KILLS_BIGGER_MONSTER = 200;
	public const int KILLS_BIGGER_MONSTER_MIN_KILLS = 25;
	
	public const float KILLS_BIGGER_BIGGER_MONSTER = 1200;
	public const int KILLS_BIGGER_BIGGER_MONSTER_MIN_KILLS = 100;
	public const int MAX_ITEM_LEVEL = 6;
	public const int MAX_ENEMY_LEVEL = 6;
	public const int REWIND_TURNS = 1;
	public const int REWIND_FIX_TURNS = 20;
	
    public const int SPAWN_ENEMIES_PEACE_TIME_MAX_KILLS = 1;
	
    public const float EASIER_ENEMY_DANGER_COUNTDOWN_FACTOR = 1.5f;
	public const int EASIER_ENEMY_DANGER_COUNTDOWN_MAX_KILLS = 10;
	
    public const float FIRST_WAR_TIME_DURATION_FACTOR = 1.25f;
	
    public const int LOWER_ENEMIES_LIFE_MAX_KILLS = 25;
	public const int LOWER_ENEMIES_LIFE_MIN = 7;
	
    public const int SPAWN_ENEMIES_PIECE_TIME_MAX_ENEMIES = 2;
	public const int ADVANCE_DANGER_ZONE_BEFORE_PEACE_TIME_MAX_TURNS = 4;
    public const int DAY_TURNS = 20;
	
    public const bool FIGHT_ELEMENT_ANIM = true;
    public const bool MODE_2PLAYERS_AVAILABLE = false;
    public const int MODE_2PLAYERS_CONSECUTIVE_TURNS = 3;

    public const bool SCREEN_ORIENTATION_LOCKED = false;

    public const int PROGRESS_DATA_VERSION = 0;
    public const int PROGRESS_DATA_MIN_VERSION = 0;
    public const int TUTO_DATA_VERSION = 0;
    public const int TUTO_DATA_MIN_VERSION = 0;

    // Social network
    public const bool GOOGLE_ANALITYCS = true;

    // Automated tests
    public const bool TEST_BLLOGS = false;

    // Client/server
    public const bool SEND_BLLOG = true;

    // Logs
    public const bool LOGS_OFF = true;
    public const bool DEBUG = false;
    public const bool DEBUG_WAVES = false;
    public const bool DEBUG_VERBOSE = false;
    public const bool DEBUG_DUNGEONS_DIFFICULTY = false;
    public const bool DEBUG_LIVES = false;
    public const bool DEBUG_TUTOS = false;
    public const bool DEBUG_BLLOGS = false;
    public const bool DEBUG_SOCIAL = false;

    // Dev
    public const bool TEST_CASES = false;
    public const bool TEST_BOSS = false;
    public const bool TEST_ENEMY = false;
    public const bool TEST_PURCHASE = false;
    public const bool TEST_REWIND = false;
    public const bool TEST_TUTOS = false;
    public const bool TEST_ENDURANCE = false;
    public const bool TEST_MENU_PAGE_TEST = false;
    public const bool SHOW_FRAMERATE = false;
    public const bool TEST_PROFILING = false;
	public const bool TEST_HIGH_DIFFICULTY = false;
	
    public const bool MOBILE = true;
    public const bool SHADOWS_RAYS = true;

	/// <summary>
	/// Static, not const, so the particle cap can be changed at run time.
	/// </summary>
	public static int PARTICLES_MAX = 200;
	/// <summary>
	/// The board is a 4 by 4 grid.
	/// </summary>
	public const int rows = 4;
	public const int columns = 4;
	public const float tilePadding = 0;
	public const float gridMargin = 30;
	public const int matchCount = 2;
	/// <summary>
	/// Both start at 0 and are not assigned in this class. CharacterData reads tileSize to offset
	/// its floating labels, so it must hold a real size before those labels appear.
	/// </summary>
	public static float fullTileSize;
	public static float tileSize;
	
	public const string gridFontFile = "gridfont96";
	public const string fontFile = "helvetica48";
	public const string bigFontFile = "trajan";

	public static FTextParams textParams;
	public static FTextParams gridTextParams;
	public static FTextParams bigTextParams;
	
	public static FTextParams pseudoHtmlTextParams;
	public static FTextParams shopPseudoHtmlTextParams;
	
	public static FTextParams paperButtonsTextParams;
	
	/// <summary>
	/// Attribute strings in single-quoted key='value' form, used to configure generated buttons.
	/// </summary>
	public static string htmlFButtonsGenParams = "src='genbutton_night' down='genbutton_day' label-kerningoffset='-1' label-heightoffset='1' scale='0.4' label-scale='1' sound='menu0'";
	public static string htmlFSliceButtonsGenParamsWithoutSound = "src='empty' down='empty' label-scale='0.85' label-font='Atlases/menus0_trajan' label-color-down='#AAAAAA' label-kerningoffset='-1' label-heightoffset='1' label-margin-x='10' label-margin-y='10'";
	/// <summary>
	/// The no-sound variant plus a sound attribute, concatenated once when the class is
	/// initialised.
	/// </summary>
	public static string htmlFSliceButtonsGenParams = htmlFSliceButtonsGenParamsWithoutSound + " sound='menu0'";
	
	static Config()
	{
		// Every text style uses this kerning except the grid style, which gets -5. Only the pseudo
		// HTML style changes line height, by -1.5.
		float kerningOffset = 0;
		
		textParams = new FTextParams();
		textParams.kerningOffset = kerningOffset;
		textParams.lineHeightOffset = 0f;
		
		gridTextParams = new FTextParams();
		gridTextParams.kerningOffset = -5;
		gridTextParams.lineHeightOffset = 0f;
		
		pseudoHtmlTextParams = new FTextParams();
		pseudoHtmlTextParams.kerningOffset = kerningOffset;
		pseudoHtmlTextParams.lineHeightOffset = -1.5f;
		
		shopPseudoHtmlTextParams = new FTextParams();
		shopPseudoHtmlTextParams.kerningOffset = kerningOffset;
		shopPseudoHtmlTextParams.lineHeightOffset = 0f;
		
		paperButtonsTextParams = new FTextParams();
		paperButtonsTextParams.kerningOffset = kerningOffset;
		paperButtonsTextParams.lineHeightOffset = 0f;
		
		bigTextParams = new FTextParams();
		bigTextParams.kerningOffset = kerningOffset;
		bigTextParams.lineHeightOffset = 0f;
		
	}
}
