/*
 * Serializable base for offers: a period in hours, a reward item id, an Upsight milestone name,
 * AdColony zone ids and three localized text ids for the offer title and texts.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    [Serializable]
    public class CVAOfferRef : EntityRef
    {
        public float periodInHours;

        public string rewardItemId;

        public string upsightMilestone;

        public List<string> adColonyZoneIds;

        [LocalizableField]
        public string lid_titleOffer;

        [LocalizableField]
        public string lid_text1Offer;

        [LocalizableField]
        public string lid_text2Offer;
    }
}
