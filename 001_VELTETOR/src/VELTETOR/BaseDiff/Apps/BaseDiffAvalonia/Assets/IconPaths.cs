/*
 * Holds the SVG icon file names as compile-time string constants, so other code names each icon by
 * a member rather than repeating the file name. Each value is a bare file name with no folder, so
 * the code that loads an icon supplies the location. Being const, the values are copied into
 * compiled callers, so a changed value reaches another assembly only when that assembly is
 * rebuilt.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Assets;

public static class IconPaths
{
    /// <summary>
    /// From here through Copy, each value is the icon's name followed by -light-full.svg.
    /// </summary>
    public const string FloppyDisk = "floppy-disk-light-full.svg";
    public const string FloppyDiskPen = "floppy-disk-pen-light-full.svg";
    public const string File = "file-light-full.svg";
    public const string FolderOpen = "folder-open-light-full.svg";
    public const string Gear = "gear-light-full.svg";
    public const string CirclePlay = "circle-play-light-full.svg";
    public const string ArrowsRotate = "arrows-rotate-light-full.svg";
    public const string Book = "book-light-full.svg";
    public const string CirclePlus = "circle-plus-light-full.svg";
    public const string Pen = "pen-light-full.svg";
    public const string Trash = "trash-light-full.svg";
    /// <summary>
    /// The member name leaves out the word large that the file name carries.
    /// </summary>
    public const string RightLeft = "right-left-large-light-full.svg";
    public const string CircleEllipsis = "circle-ellipsis-light-full.svg";
    public const string FileExport = "file-export-light-full.svg";
    public const string RectangleXmark = "rectangle-xmark-light-full.svg";
    public const string Palette = "palette-light-full.svg";
    public const string Language = "language-light-full.svg";
    public const string CircleInfo = "circle-info-light-full.svg";
    public const string TriangleExclamation = "triangle-exclamation-light-full.svg";
    public const string CircleXmark = "circle-xmark-light-full.svg";
    public const string Paste = "paste-light-full.svg";
    public const string FloppyDiskCircleArrowRight = "floppy-disk-circle-arrow-right-light-full.svg";
    public const string Check = "check-light-full.svg";
    public const string Xmark = "xmark-light-full.svg";
    public const string MoneyCheckPen = "money-check-pen-light-full.svg";
    public const string Database = "database-light-full.svg";
    public const string BracketsSquare = "brackets-square-light-full.svg";
    public const string Play = "play-light-full.svg";
    public const string Code = "code-light-full.svg";
    public const string Copy = "copy-light-full.svg";
    /// <summary>
    /// The last three values lack the -light-full suffix, and KofiSymbol uses an underscore.
    /// </summary>
    public const string BaseDiffLogoDark = "basediff-logo-dark.svg";
    public const string BaseDiffLogoWhite = "basediff-logo-white.svg";
    public const string KofiSymbol = "kofi_symbol.svg";
}
