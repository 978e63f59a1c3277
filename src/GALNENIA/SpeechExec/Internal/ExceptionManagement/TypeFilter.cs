using System.Collections;

namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
{
    public class TypeFilter
    {
        private bool acceptAllTypes = false;
        /// <summary>
        /// The list instance never changes; callers add entries through Types, which returns this
        /// same list.
        /// </summary>
        private ArrayList types = new ArrayList();

        // Get/set property accessors
        // specifies whether or not all types should be accepted by default
        public bool AcceptAllTypes
        {
            get { return this.acceptAllTypes; }
            set { this.acceptAllTypes = value; }
        }

        // The user-specified, type information list
        public ArrayList Types
        {
            get { return this.types; }
        }
    } // public class TypeFilter
} // namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
