/*
 * Declares three documentation marker attributes whose constructors take keys but store nothing,
 * so applying them only adds metadata.
 */
namespace NatCorder.Internal {

    using System;

    public sealed class DocAttribute : Attribute {

        public DocAttribute (string descriptionKey) { }

        public DocAttribute (string summaryKey, string descriptionKey) { }
    }

    public sealed class CodeAttribute : Attribute {

        public CodeAttribute (string key) { }
    }

    public sealed class RefAttribute : Attribute {

        public RefAttribute (params string[] keys) { }
    }
}
