/*
 * Distinct object instances that serve as markers for predefined data formats; they hold no value,
 * so compare them by reference.
 */
namespace VstoJira.Api.Interface
{
    public static class DataFormatPredefined
    {
        public static readonly object FormatDate = new object();
        public static readonly object FormatDateTime = new object();
        public static readonly object FormatDecimal = new object();
        public static readonly object FormatNumber = new object();
        public static readonly object FormatGeneral = new object();
    }
}
