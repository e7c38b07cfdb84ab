/*
 * Story dialog data: where it is placed, its mission, and localized title and text ids.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class StoryDialogRef : EntityRef
    {
        public StoryDialogPlacement placement;
        public string mission;

        [LocalizableField] public string lid_title;

        [LocalizableField] public string lid_text;
    }
}
