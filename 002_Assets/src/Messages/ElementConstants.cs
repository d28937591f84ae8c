/*
 * Groups string constants for lowercase primitive type keywords, their capitalized boxed-class
 * spellings, and two key names, dataArray and arrayType. The class has no logic and only exposes
 * these values.
 */
namespace Messages {
    public class ElementConstants {
        public const string LONG = "long";
        public const string INTEGER = "int";
        public const string DOUBLE = "double";
        public const string BOOLEAN = "bool";
        public const string LIST = "List";
        public const string FLOAT = "float";
        public const string STRING = "string";
        public const string LONG_CLASS = "Long";
        public const string INTEGER_CLASS = "Integer";
        public const string DOUBLE_CLASS = "Double";
        public const string BOOLEAN_CLASS = "Boolean";
        public const string FLOAT_CLASS = "Float";
        public const string DATA_ARRAY = "dataArray";
        public const string ARRAY_TYPE = "arrayType";
    }
}
