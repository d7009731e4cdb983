/*
 * Holds shared game settings as class members: scene names, preference keys, audio timing values
 * and feature flags. Const members are fixed at compile time, while the static fields can be
 * changed at runtime.
 */
namespace Evvezo.Utils
{
    public class GameConsts
    {
        public const string
            SPLASH_SCENE = "Splash",
            MENU_SCENE = "MainMenu_Samples",
            GAMEPLAY_SCENE = "GameScene",
            SOUND_SCENE = "LoadSound",
            Empty_SCENE = "EmptyScene";

        public const bool IS_ENCYPT_GAME = true;
        public const string ENCYPT_GAME_KEY = "YOUR_ENCRYPT_KEY";

        public const string
            PREF_TUTORIAL = "Beat_Maker_Tutorial",
            DEVICE_ID_PREF = "DEVICE_ID_PREF",
            PREF_CACHE_LANGUAGE = "Pref_Cache_Language",
            PREF_FIRST_TIME_PERMISSION_POPUP = "Pref_Permission_PopUp",
            CACHE_SONG_INDEX = "Pref_Cache_Song_Index";

        public const bool
            BUILD_LIVE = false,
            IS_CONTENT_TOOL = false;

        /// <summary>
        /// Static rather than const, so code can change this delay at runtime; it starts at zero.
        /// </summary>
        public static float
            TIME_DELAY_START_AUDIO_SYNC = 0f;

        public const float
            ESPILON = 0.0001f,
            TIME_ARRANGE_BALL_EFFECT = 1.5f;

        /// <summary>
        /// Static fields, so any code can toggle these flags at runtime.
        /// </summary>
        public static bool
            IS_ANTI_CHEAT = true,
            is_auto_play = false,
            IS_ACTIVE_LOG = true;

        /// <summary>
        /// Reads and writes is_auto_play directly, so setting either the property or the field
        /// changes the same value.
        /// </summary>
        public static bool IS_AUTO_PLAY
        {
            get { return is_auto_play; }
            set { is_auto_play = value; }
        }

        public static float
            MAX_VOLUME_GAMEPLAY_BG_SOUND = 0.8f,
            TIME_DELAY_REALTIME_AUDIO_SYNC = 0.05f,
            TIME_LATENCY_WARNUP_AUDIO = -0.025f,
            MAX_DELAY_FOR_SYNC_AUDIO_MODE = 0.14f;

        public const int MINIMUM_TIME_PLAY_IN_GAME = 5;

        public static bool IS_TURN_ON_SOUND_EFFECT = false;

        /// <summary>
        /// Passed to DateTime.ToString, "O" gives the round-trip ISO 8601 form.
        /// </summary>
        public const string FMT = "O";

        public const string LAST_TIME_KEY = "last_time_buy_iap_trail";
        public const string INTERSTITIAL_ENABLE_KEY = "IsInterstitialEnable";
    }
}
