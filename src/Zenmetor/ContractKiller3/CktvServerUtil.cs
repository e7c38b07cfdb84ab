/*
 * Builds the download addresses of a replay's header and fights files, and merges the two
 * downloaded texts into one CktvReplayData. The header JSON is tokenized, cut back to its last ':'
 * and opened as an array. Each body line is then appended as one array element followed by a
 * comma, and the array and object are closed before decoding. The address helper finds the season
 * time slot whose time of day matches the battle log entry, and orders the clan ids defender
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zenmetor.ContractKiller3.ClanWars;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class CktvServerUtil
    {
        private const string CKTV_S3_BUCKET_REF = "cktv_s3_bucket";
        private const string CW_SEASON_FILTER = "clanwars_season";

        /// <summary>
        /// Drops tokens from the end back to the last ':' token, keeping the ':', then opens an
        /// array, so the header's final value and closing tokens are replaced by the body's
        /// elements. If no ':' exists, every token is removed.
        /// </summary>
        static void RemoveHeaderTail(this IList<string> tokens)
        {
            for (int i = tokens.Count - 1; i >= 0; i--)
            {
                if (tokens[i] == ":")
                {
                    break;
                }
                tokens.RemoveAt(i);
            }
            tokens.Add("[");
        }

        /// <summary>
        /// Closes the array opened by RemoveHeaderTail and then the outer object.
        /// </summary>
        static void RestoreHeaderTail(this ICollection<string> tokens)
        {
            tokens.Add("]");
            tokens.Add("}");
        }

        /// <summary>
        /// Turns escaped quotes back into plain quotes, so a\"b becomes a"b; null or empty input is
        /// returned unchanged.
        /// </summary>
        public static string SanitizeData(this String s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            return s.Contains("\\\"") ? s.Replace("\\\"", "\"") : s;
        }

        /// <summary>
        /// Returns null if tokenizing or decoding throws, because every exception is caught and
        /// dropped.
        /// </summary>
        internal static CktvReplayData ParseCktvState(String headerText, String bodyText)
        {
            CktvReplayData returnValue = null;
            try
            {
                var retVal = new List<String>(64*1024);
                var tempList = new List<String>(1024);

                JSONCodec.SplitForTokens(headerText, retVal);
                retVal.RemoveHeaderTail();
                using (var reader = new StringReader(bodyText))
                {
                    while (true)
                    {
                        var body = reader.ReadLine();
                        // Reading stops at the first empty line, so any later lines are not
                        // parsed.
                        if (string.IsNullOrEmpty(body))
                        {
                            break;
                        }
                        tempList.Clear();
                        JSONCodec.SplitForTokens(body, tempList);
                        retVal.AddRange(tempList);
                        retVal.Add(",");
                    }
                }

                retVal.RestoreHeaderTail();
                returnValue = JSONCodec.DecodeTokenList<CktvReplayData>(retVal, "Zenmetor.ContractKiller3.Game.Server.");
            }
            catch (Exception)
            {
            }
            return returnValue;
        }

        /// <summary>
        /// The clan ids are URL-escaped first. The date contributes a year-month-day folder, an
        /// encoded space and the two-digit hour.
        /// </summary>
        internal static void GetCktvDataUrl(String bucket, String version, int slotIdx, String defenderclanId, String attackerclanId, DateTime date, out String headUrl, out String bodyUrl)
        {
            var builder = new StringBuilder(128);
            defenderclanId = WWW.EscapeURL(defenderclanId);
            attackerclanId = WWW.EscapeURL(attackerclanId);

            builder
                .Append("https://")
                .Append(bucket)
                .Append("/")
                .Append("contractkiller3")
                .Append("/")
                .Append(version)
                .Append("/")
                .Append("replays")
                .Append("/")
                .Append(date.ToString("yyyy-MM-dd"))
                .Append("%20")
                .Append(date.ToString("HH"))
                .Append("/")
                .Append(slotIdx)
                .Append("/")
                .Append(defenderclanId)
                .Append("_")
                .Append(attackerclanId);

            // Truncating back to the saved length removes the head suffix, so the body address
            // carries only its own suffix.
            var len = builder.Length;
            headUrl = builder.Append("000").ToString();
            builder.Length = len;
            bodyUrl = builder.Append("_fights000").ToString();
        }

        /// <summary>
        /// Leaves both addresses null when the player is not in a clan, the clan metadata is
        /// missing, no bucket is configured or no season slot starts at the entry's time.
        /// </summary>
        internal static void GetCktvDataUrl(ClanWarBattleLogEntry logEntry, out string headUrl, out string bodyUrl)
        {
            headUrl = bodyUrl = null;

            if (!Env.clan.rules.IsInClan())
            {
                return;
            }
            if (Env.clan.clanMetaData == null)
            {
                return;
            }
            var bucket = IDs.EndPointConfigValue(CKTV_S3_BUCKET_REF);
            if (bucket == null)
            {
                return;
            }

            int idx = -1;
            DateTime beginTime = logEntry.timeSlot.start;

            var allSeasons = Env.play.reference.GetAll<ClanWarSeasonRef>();
            // The first season whose id has the filter prefix and that has a slot with a matching
            // start time wins.
            for (int i = 0; i < allSeasons.Count; i++)
            {
                var season = allSeasons[i];
                var id = season.id;
                if (!((string) id).StartsWith(CW_SEASON_FILTER))
                {
                    continue;
                }
                idx = GetIndexOfTimeSlotByStartTime(season, beginTime);
                if (idx < 0)
                {
                    continue;
                }
                CktvLogger.Instance.Info("Found: " + (string) id + " slot: " + idx + "startTime: " + beginTime);
                break;
            }

            if (idx < 0)
            {
                return;
            }

            var version = GameStateVersioning.GetCKTVVersion();
            var clanId = Env.clan.clanMetaData.groupId;
            var enemyClanId = logEntry.enemyClanId;

            // Addresses are keyed defender first, so the two ids are swapped according to which
            // side the player's clan was on.
            String attackerclanId = logEntry.isAttacker ? clanId : enemyClanId;
            String defenderclanId = logEntry.isAttacker ? enemyClanId : clanId;
            CktvServerUtil.GetCktvDataUrl(bucket, version, idx, defenderclanId, attackerclanId, beginTime, out headUrl, out bodyUrl);
        }


        /// <summary>
        /// Matches only hour, minute and second and ignores the date; for example, a slot at
        /// 18:00:00 matches a battle starting at 18:00:00 on any day. Returns -1 for a null season
        /// or when no slot matches.
        /// </summary>
        private static int GetIndexOfTimeSlotByStartTime(ClanWarSeasonRef seasonRef, DateTime beginTime)
        {
            if (seasonRef == null)
            {
                return -1;
            }
            return seasonRef.slots.FindIndex((slot) =>
            {
                int sH = slot.startTime.Hour;
                int sM = slot.startTime.Minute;
                int sS = slot.startTime.Second;

                int sHb = beginTime.Hour;
                int sMb = beginTime.Minute;
                int sSb = beginTime.Second;
                return sH == sHb && sM == sMb && sS == sSb;
            });
        }
    }
}
