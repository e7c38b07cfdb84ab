/*
 * Cheat-menu button for one chapter. Init stores the chapter and a callback, Start sets the label,
 * and a tap passes the chapter id as a string to the callback.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class CheatsChapterButton : ModalDialogContent
    {
        public const string RESOURCE_PATH = "GUI/Cheats/Prefabs/CheatsChapterButton";

        public LabelLocalization LabelChapterName;
        
        private ChapterRef _chapterRef;
        private Action<string> _onSelect;

        public void Init(ChapterRef chapterRef, Action<string> onSelect)
        {
            _chapterRef = chapterRef;
            _onSelect = onSelect;
        }
        
        public void OnTapped()
        {
            LangUtils.InvokeEvent(_onSelect, (string)_chapterRef.id);
        }

        /// <summary>
        /// Reads _chapterRef, so Init must run first. An empty localized episode name falls back to
        /// the raw id.
        /// </summary>
        void Start()
        {
            var episode = Strings.GetString(_chapterRef.lid_episode);
            LabelChapterName.nonLocalizedText = string.IsNullOrEmpty(episode) ? _chapterRef.id._value : episode;
        }
    }
}
