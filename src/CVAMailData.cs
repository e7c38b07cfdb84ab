/*
 * Holds a list of offer id strings, null until assigned.
 */
using System.Collections.Generic;

public class CVAMailData
{
    public CVAMailData()
    {

    }

    public List<string> offerIds;
}
