/*
 * Declares three attribute types that tag code with documentation keys: a description with an
 * optional summary, a code key, or reference keys.
 */
using System;

namespace NatShareU.Docs
{
    
    public sealed class DocAttribute : Attribute
    {
        public DocAttribute(string descriptionKey)
        {
            
        }

        public DocAttribute(string summaryKey, string descriptionKey)
        {
            
        }
    }
    
    public sealed class CodeAttribute : Attribute
    {
        public CodeAttribute(string key)
        {
            
        }
    }
    
    public sealed class RefAttribute : Attribute
    {
        /// <summary>
        /// params lets a single attribute list any number of keys, including none.
        /// </summary>
        public RefAttribute(params string[] keys)
        {
            
        }
    }
}
