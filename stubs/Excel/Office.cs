// Stand-in for Excel: the enums of Microsoft.Office.Core that the add-in uses.
namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }

    public enum MsoScaleFrom { msoScaleFromTopLeft = 0, msoScaleFromMiddle = 1, msoScaleFromBottomRight = 2 }
}
