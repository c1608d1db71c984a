// Stand-in for the NCMB SDK's callback delegates, as RankingManager passes them.
using System.Collections.Generic;

namespace NCMB
{
    // e is null on success.
    public delegate void NCMBCallback(NCMBException e);

    public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException e) where T : NCMBObject;

    public delegate void NCMBCountCallback(int count, NCMBException e);
}
