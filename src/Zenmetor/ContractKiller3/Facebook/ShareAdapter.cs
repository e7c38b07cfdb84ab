/*
 * Builds Facebook share stories for game events from FacebookShareRef entries in the game
 * reference data. Each public method finds a ref by id, or from the current PVP event, and passes
 * it through CheckStoryRef, which returns null unless sharing is allowed and the ref is enabled.
 * CreateStoryFromRef then fills the fields common to every story. The caller adds a localized
 * title and description, and for weapons and skins an icon URL. Every method returns null when no
 * usable ref exists or when an exception is thrown, and such exceptions are logged as handled.
 */
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Facebook;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Facebook
{
	/// <summary>
	/// Adapter to create stories to share on Facebook.
	/// </summary>
	public static class ShareAdapter
	{
        private const string SHARE_WEAPON_STORY_ID = "facebook_story_share_weapon";
        private const string SHARE_PVP_WIN_STORY_ID = "facebook_story_share_pvp_win";
        private const string SHARE_PVP_WIN_STREAK_STORY_ID = "facebook_story_share_pvp_win_streak";
        private const string SHARE_CLAN_WAR_FIGHT_WIN_STORY_ID = "facebook_story_share_clan_wars_fight_win";
        private const string SHARE_PLAYER_SKIN_STORY_ID = "facebook_story_share_player_skin";
        private const string SHARE_LEVEL_UP_STORY_ID = "facebook_story_share_reach_new_lvl";

        private const string WEAPONS_ICONS_BASE_URL_ID = "facebook_weapons_icons_base_url";
        private const string PLAYER_SKINS_ICONS_BASE_URL_ID = "facebook_player_skins_icons_base_url";
        
        public static Story ShareWeapon(PlayerWeaponRef weapon)
        {
            try
            {
                var storyRef = GetStoryRef(SHARE_WEAPON_STORY_ID);

                if (storyRef == null)
                    return null;

                var story = CreateStoryFromRef(storyRef);
                
                story.obj.title = Strings.GetStringFormat(storyRef.lid_object_title, Strings.GetString(weapon.lid));
                story.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, Strings.GetString(weapon.lid));
                // Replaces any image set from object_image_url. The URL is the reference base URL,
                // "/", the weapon id and ".png", so base B and id W give "B/W.png".
                story.obj.image = new StoryImage() 
                {
                    url = string.Format("{0}/{1}.png", RefUtils.GetString(Env.play.reference, WEAPONS_ICONS_BASE_URL_ID), weapon.id),
                };

                return story;
            }
            catch (Exception ex)
            {
            	Crittercism.Crittercism.LogHandledException(ex);
            }
            
            return null;
        }
        
        public static Story SharePlayerSkin(PlayerBodySkinRef skin)
        {
            try
            {
                var storyRef = GetStoryRef(SHARE_PLAYER_SKIN_STORY_ID);

                // The ref is looked up first, but a null skin still returns null before any story
                // is built.
                if (skin == null || storyRef == null)
                    return null;
                    
                var story = CreateStoryFromRef(storyRef);
                
                // Formatted without arguments, unlike the weapon story, so the texts carry no skin
                // name.
                story.obj.title = Strings.GetStringFormat(storyRef.lid_object_title);
                story.obj.description = Strings.GetStringFormat(storyRef.lid_object_description);
                story.obj.image = new StoryImage() 
                {
                    url = string.Format("{0}/{1}.png", RefUtils.GetString(Env.play.reference, PLAYER_SKINS_ICONS_BASE_URL_ID), skin.id),
                };

                return story;
            }
            catch (Exception ex)
            {
            	Crittercism.Crittercism.LogHandledException(ex);
            }
            
            return null;
        }
        
        public static Story ShareLevelUp(int newLevel)
        {
            try
            {
                var storyRef = GetStoryRef(SHARE_LEVEL_UP_STORY_ID);
                
                if (storyRef == null)
                    return null;
                
                var story = CreateStoryFromRef(storyRef);
                
                story.obj.title = Strings.GetStringFormat(storyRef.lid_object_title, newLevel);
                // The description receives the player's Facebook name as argument 0 and the level
                // as argument 1.
                story.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, Env.fb.credentials.name, newLevel);
                
                return story;
            }
            catch (Exception ex)
            {
            	Crittercism.Crittercism.LogHandledException(ex);
            }
            return null;
        }
        
        public static Story SharePvpWin(int winStreak)
        {
            try
            {
                // The PVP event is preferred. The bracket event is tried when there is no PVP
                // event or it has no win story.
                var currentEvent = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);
                
                if (currentEvent == null || currentEvent.facebookWinStory == null)
                {
                    currentEvent = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPBracketEvent);
                }

                FacebookShareRef storyRef = null;
                
                // Event-specific refs are used only when both the win and win-streak stories are
                // set. Otherwise the global refs are used.
                if (currentEvent != null && currentEvent.facebookWinStory != null && currentEvent.facebookWinStreakStory != null)
                {
                    // A streak of 1 or less, including 0 and negatives, picks the single-win
                    // story. A streak of 2 or more picks the streak story.
                    storyRef = (winStreak <= 1) ? currentEvent.facebookWinStory : currentEvent.facebookWinStreakStory;
                }
                
                if (storyRef == null)
                {
                    storyRef = (winStreak <= 1) ? Env.play.reference.Find<FacebookShareRef>(SHARE_PVP_WIN_STORY_ID) :
                        Env.play.reference.Find<FacebookShareRef>(SHARE_PVP_WIN_STREAK_STORY_ID);
                }

                // An event ref that is disabled becomes null here, and the global refs are not
                // tried, so the method returns null.
                storyRef = CheckStoryRef(storyRef);
                
                if (storyRef != null)
                {
                    var story = CreateStoryFromRef(storyRef);
                    
                    // The title is not formatted. The description gets winStreak as argument 0.
                    story.obj.title = Strings.GetString(storyRef.lid_object_title);
                    story.obj.description = Strings.GetStringFormat(storyRef.lid_object_description, winStreak);
                    
                    return story;
                }
            }
            catch (Exception ex)
            {
            	Crittercism.Crittercism.LogHandledException(ex);
            }
            return null;
        }
        
        public static Story ShareClanWarFightWin()
        {
            try
            {
                var storyRef = CheckStoryRef(Env.play.reference.Find<FacebookShareRef>(SHARE_CLAN_WAR_FIGHT_WIN_STORY_ID));
                
                if (storyRef != null)
                {
                    var story = CreateStoryFromRef(storyRef);
                    
                    story.obj.title = Strings.GetString(storyRef.lid_object_title);
                    story.obj.description = Strings.GetStringFormat(storyRef.lid_object_description);
                    
                    return story;
                }
            }
            catch (Exception ex)
            {
            	Crittercism.Crittercism.LogHandledException(ex);
            }
            return null;
        }

        private static FacebookShareRef CheckStoryRef(FacebookShareRef storyRef)
        {
            // sharingAllowed already includes loginAllowed and the tutorial checks.
            return (Env.fb.sharingAllowed && storyRef != null && storyRef.enabled) ? storyRef : null;
        }
        
        private static FacebookShareRef GetStoryRef(string id)
        {
            var storyRef = Env.play.reference.Find<FacebookShareRef>(id);
            
            return CheckStoryRef(storyRef);
        }

        private static Story CreateStoryFromRef(FacebookShareRef shareRef)
        {
            // The object URL is the configured share link, which is null when the reference lacks
            // it.
            var story = new Story()
            {
                actionType = shareRef.action_type,
                obj = new StoryObject()
                {
                    type = shareRef.object_type,
                    url = Env.fb.shareStoryLink
                },
                caption = Zenmetor.Localization.Strings.GetString("LID_FIGHT"),
                type = shareRef.post_as_photo ? StoryType.Photo : StoryType.Default
            };
            
            // A feed post takes precedence over post_as_photo.
            if (shareRef.feed_post)
            {
                story.type = StoryType.FeedPost;
            }
            
            // The image is set only for a non-empty URL. ShareWeapon and SharePlayerSkin overwrite
            // it afterwards.
            if (!string.IsNullOrEmpty(shareRef.object_image_url))
            {
                story.obj.image = new StoryImage()
                {
                    url = shareRef.object_image_url
                };
            }
            
            return story;
        }
	}
}
