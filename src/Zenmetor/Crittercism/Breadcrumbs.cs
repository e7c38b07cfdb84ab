/*
 * Fixed breadcrumb strings grouped by area: the telbeto client lifecycle, level loading, config,
 * save and resource loading, background thread work, downloadable content, app lifecycle, screens
 * and modals, ad windows, restarts and network errors. Being const, each value is copied into
 * calling assemblies at compile time, so changing one means rebuilding its users. Values
 * containing {0} or {1} are composite format strings and need string.Format with matching
 * arguments before being logged.
 */
namespace Zenmetor.Crittercism;

public static class Breadcrumbs
{
	public const string CRITTERCISM_INITED = "crittercism_inited";

	public const string TELBETO_INIT = "telbeto_init";

	public const string TELBETO_CONNECT = "telbeto_connct";

	public const string TELBETO_AUTH = "telbeto_auth";

	public const string TELBETO_RESTART = "telbeto_restart";

	public const string TELBETO_DISCONNECTED = "telbeto_disconnected";

	public const string TELBETO_EXCEPTION = "telbeto_throws";

	/// <summary>
	/// Takes one argument: string.Format(LOAD_LEVEL, 3) gives load_level:3.
	/// </summary>
	public const string LOAD_LEVEL = "load_level:{0}";

	public const string ADD_LEVEL = "add_level:{0}";

	public const string LOADING_CONFIGS = "loading_configs";

	/// <summary>
	/// The literal % follows the placeholder, so passing 40 yields loading_progress:40%.
	/// </summary>
	public const string LOADING_CONFIGS_PROGRESS = "loading_progress:{0}%";

	public const string LOADING_SAVE_DATA = "loading_save_data";

	public const string LOADING_SOCIAL_STATE = "loading_social_state";

	public const string LOADING_RESOURCES = "loading_resources";

	/// <summary>
	/// Fixed-text milestones needing no argument, unlike the formatted progress string above.
	/// </summary>
	public const string LOADING_CONFIGS_70 = "loading_configs_70";

	public const string LOADING_CONFIGS_80 = "loading_configs_80";

	public const string LOADING_CONFIGS_90 = "loading_configs_90";

	public const string LOADING_CONFIGS_100 = "loading_configs_100";

	public const string LOADING_COLLECTING_PACKS = "collecting_packs";

	/// <summary>
	/// Thread entries come in sets of started, finished with result and finished with exception,
	/// one set for funcs and one for operations.
	/// </summary>
	public const string THREAD_FUNC_STARTED = "thread_func_started";

	public const string THREAD_FUNC_FINISHED_WITH_RESULT = "thread_func_finished_with_result";

	public const string THREAD_FUNC_FINISHED_WITH_EXCEPTION = "thread_func_finished_with_exception";

	public const string THREAD_OPERATION_STARTED = "thread_operation_started";

	public const string THREAD_OPERATION_FINISHED_WITH_RESULT = "thread_operation_finished_with_result";

	public const string THREAD_OPERATION_FINISHED_WITH_EXCEPTION = "thread_operation_finished_with_exception";

	/// <summary>
	/// Each downloadable content entry takes a single argument in place of {0}.
	/// </summary>
	public const string DLC_LOAD = "dlc_load:{0}";

	public const string DLC_LOADED = "dlc_loaded:{0}";

	public const string DLC_NOT_IN_CACHE = "dlc_not_in_cache:{0}";

	public const string DLC_LOAD_FAIL_DISK_SPACE = "dlc_load_fail_disk_space:{0}";

	public const string DLC_LOAD_FAIL = "dlc_load_fail:{0}";

	public const string APPLICATION_SUSPENDED = "suspend";

	public const string APPLICATION_RESUMED = "resume";

	public const string APPLICATION_TERMINATED = "exit";

	public const string SWITCH_TO_SCREEN = "swtch_to_screen:{0}";

	public const string CLOSE_SCREEN = "close_screen:{0}";

	public const string MODAL_ADD = "modal_add:{0}";

	public const string MODAL_SHOW = "modal_show:{0}";

	public const string MODAL_HIDE = "modal_hide:{0}";

	public const string MODAL_REMOVE = "modal_remove:{0}";

	public const string AD_WINDOW_SHOW = "ad_window";

	public const string PLAYHAVEN_SHOW_VGP = "playhaven_show_vgp";

	public const string PLAYHAVEN_HIDE_VGP = "playhaven_hide_vgp";

	public const string VID_ADCOLONY_SHOW = "vid_adcolony_show";

	public const string VID_ADCOLONY_HIDE = "vid_adcolony_hode";

	public const string VID_FLURRYADS_SHOW = "vid_flurryads_show";

	public const string VID_FLURRYADS_HIDE = "vid_flurryads_hide";

	public const string MISC_CONFIGS_DISK_FULL = "misc_conf_disk_full";

	public const string SET_RESTART_AS_NOT_ENOUGH_DISK_SPACE_ACTION = "set_restart_as_not_enough_disk_space_action";

	public const string SET_RESTART_AS_ENDLESS_INVALID_SCORE_ACTION = "set_restart_as_endless_invalid_score_action";

	public const string RESTART_NETWORK_OPERATION_ERROR = "restart_network_operation_error";

	public const string DO_RESTART = "do_restart";

	public const string SET_SOFT_RESTART_AS_BAD_CONNECTION_ACTION = "set_soft_restart_as_bad_connection_action";

	public const string SOFT_RESTART_FAILED_TO_FETCH_CLAN_ATTRIBUTES = "soft_restart_failed_to_fetch_clan_attributes";

	public const string DO_SOFT_RESTART = "do_soft_restart";

	/// <summary>
	/// Takes two arguments filled in order: string.Format(NETWORK_ERROR_DIALOG, 5, 2) gives
	/// network_error_dialog_5_2.
	/// </summary>
	public const string NETWORK_ERROR_DIALOG = "network_error_dialog_{0}_{1}";

	/// <summary>
	/// This entry and the one above join their values with an underscore, where the other formatted
	/// entries use a colon.
	/// </summary>
	public const string SET_OPERATION_ERROR_SOURCE = "set_operation_error_source_{0}";
}
