/*
 * App name and Guid credential that TeamsClient sends as headers.
 */
using System;

namespace valmetra.Standard.Teams
{
    public class ApiAccess
    {
        public Guid AppSecret { get; set; }
        public string AppName { get; set; }
    }
}
