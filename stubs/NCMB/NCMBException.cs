// Stand-in for the NCMB SDK's NCMBException: the error a request to the backend answers with.
using System;

namespace NCMB
{
    public class NCMBException : Exception
    {
        public NCMBException(string message) : base(message)
        {
        }

        public NCMBException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
