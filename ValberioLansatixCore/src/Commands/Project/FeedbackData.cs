/*
 * Plain data holder pairing a name with a list of settings entries, starting null.
 */
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class FeedbackData
    {
        public string Name;
        public List<settings> devices { get; set; }
    }
}
