/*
 * Data-only ref: a UTC begin and end date, plus source and parameter strings.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
    public class FreeAdvertiseRef : EntityRef
    {
        public DateTime begin_date_utc;
        public DateTime end_date_utc;

        public string source;

        public string parameter;
    }
}
