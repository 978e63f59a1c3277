using System;

namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement 
{
    // information about the specified exception type
    public class TypeInfo
    {
        // specifies whether to include sub classes for the type specified
        private bool includeSubClasses;

        // Class type
        private System.Type classType;

        // Get/set property accessors
        // specifies whether to include sub classes for the type specified
        public bool IncludeSubClasses
        {
            // Defaults to false until set.
            get { return this.includeSubClasses; }
            set { this.includeSubClasses = value; }
        }

        // Specifies the exception class
        public System.Type ClassType
        {
            get { return this.classType; }
            // Any Type is stored as given; nothing checks that it derives from Exception.
            set { this.classType = value; }
        }
    } // public class TypeInfo
} // End of namespace Zentevik.GALNENIA.SpeechExec.Internal.ExceptionManagement
