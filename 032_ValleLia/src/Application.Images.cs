using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// A folder of images by key (the file name without ".png"), scaled to the screen's dpi.
        /// A key that has no file gives null.
        /// </summary>
        public class ImageStore : ValleLia.Tools.Images
        {
            public ImageStore(string folder) : base(DpiHelper.DeviceDpi, folder)
            {
            }

            /// <summary>An image list of images of the given logical size, one entry a key.</summary>
            public ImageList CreateImageList(int width, int height, params string[] keys)
            {
                ImageList list = new ImageList();
                list.ColorDepth = ColorDepth.Depth32Bit;
                list.ImageSize = new Size(DpiHelper.ToDevice(width), DpiHelper.ToDevice(height));
                foreach (string key in keys)
                {
                    list.Images.Add(key, this[key] ?? new Bitmap(list.ImageSize.Width, list.ImageSize.Height));
                }
                return list;
            }

            /// <summary>The image in the language of the user interface, else the common one.</summary>
            public Image get_LanguageImage(string key)
            {
                return this[key + "." + Info.Language] ?? this[key];
            }

            /// <summary>The layout tab's icon, drawn in the tab's color.</summary>
            public Image get_LayoutIcon(Color color)
            {
                return Tinted("Layout", color);
            }

            public Image LayoutIcon(Color color)
            {
                return get_LayoutIcon(color);
            }

            /// <summary>The same for a tab colour held as 0xRRGGBB.</summary>
            public Image get_LayoutIcon(uint rgb)
            {
                return get_LayoutIcon(Color.FromArgb((int)(0xFF000000 | rgb)));
            }

            public Image LayoutIcon(uint rgb)
            {
                return get_LayoutIcon(rgb);
            }

            public Image get_ColorIcon(Color color)
            {
                return Tinted("Color", color);
            }

            public Image get_FolderIcon(Color color)
            {
                return Tinted("Folder", color);
            }

            /// <summary>The same for a colour held as 0xRRGGBB.</summary>
            public Image get_FolderIcon(uint rgb)
            {
                return get_FolderIcon(Color.FromArgb((int)(0xFF000000 | rgb)));
            }

            private Image Tinted(string key, Color color)
            {
                Image source = this[key];
                int size = DpiHelper.ToDevice(16);
                Bitmap bitmap = new Bitmap(source != null ? source.Width : size, source != null ? source.Height : size);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    if (source != null)
                    {
                        graphics.DrawImage(source, 0, 0, bitmap.Width, bitmap.Height);
                    }
                    using (Brush brush = new SolidBrush(Color.FromArgb(128, color)))
                    {
                        graphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
                    }
                }
                return bitmap;
            }
        }

        public static ImageStore SmallImages { get; } = new ImageStore(Directories.SmallImages);
        public static ImageStore LargeImages { get; } = new ImageStore(Directories.LargeImages);
        public static ImageStore OtherImages { get; } = new ImageStore(Directories.OtherImages);

        /// <summary>For controls in the forms designer, where the program's images are not loaded.</summary>
        public static Image CreateSmallImageForDesigner(string key)
        {
            return SmallImages[key] ?? new Bitmap(16, 16);
        }

        public static Image CreateLargeImageForDesigner(string key)
        {
            return LargeImages[key] ?? new Bitmap(32, 32);
        }

        /// <summary>
        /// A copy of the guide picture of a 3D figure command, from Images\Others\Figure3D; null
        /// when the figure has none.
        /// </summary>
        public static Image CreateFigure3DImage(string figureID)
        {
            Image image = OtherImages["Figure3D\\" + figureID];
            return image != null ? new Bitmap(image) : null;
        }

        /// <summary>The image the academic edition prints over drawings.</summary>
        public static Bitmap AcademicWaterMarkImage
        {
            get { return OtherImages["AcademicWaterMark"] as Bitmap ?? new Bitmap(256, 256); }
        }

        /// <summary>The program's images by kind.</summary>
        public static class Images
        {
            public static ImageStore SmallImages { get { return Application.SmallImages; } }
            // Blank placeholders of the stores' sizes, for an icon whose file is missing.
            private static Image blankSmallIcon;
            private static Image blankLargeIcon;
            public static Image GetSmallIcon(string key) { return SmallImages[key] ?? (blankSmallIcon = blankSmallIcon ?? new Bitmap(DpiHelper.ToDevice(16), DpiHelper.ToDevice(16))); }
            public static Image GetLayoutIcon(Color color) { return SmallImages.get_LayoutIcon(color); }
            /// <summary>The icon of a layout's TabColor, an RGB value (0xRRGGBB) as Layout keeps it.</summary>
            public static Image GetLayoutIcon(uint tabColor) { return GetLayoutIcon(Color.FromArgb(unchecked((int)(tabColor | 0xFF000000u)))); }
            public static Image GetLargeIcon(string key) { return LargeImages[key] ?? (blankLargeIcon = blankLargeIcon ?? new Bitmap(DpiHelper.ToDevice(32), DpiHelper.ToDevice(32))); }
            public static Image GetOther(string key) { return OtherImages[key]; }
            public static Image GetOtherLanguage(string key) { return OtherImages.get_LanguageImage(key); }

            public static Image[] GetSmallIcons(string[] keys) { return Array.ConvertAll(keys, k => SmallImages[k]); }
            public static Image[] GetOthers(string[] keys) { return Array.ConvertAll(keys, k => OtherImages[k]); }

            public static ImageList CreateSmallIconList() { return CreateSmallIconList(new string[0]); }
            public static ImageList CreateSmallIconList(string[] keys) { return SmallImages.CreateImageList(16, 16, keys); }
            public static ImageList CreateLargeIconList() { return LargeImages.CreateImageList(32, 32); }
            public static ImageList CreateLargeIconList(string[] keys) { return LargeImages.CreateImageList(32, 32, keys); }

            /// <summary>An empty list of other images of that logical size, for the caller to fill.</summary>
            public static ImageList CreateOtherList(Size size) { return OtherImages.CreateImageList(size.Width, size.Height); }
            public static ImageList CreateOtherList(Size size, string[] keys) { return OtherImages.CreateImageList(size.Width, size.Height, keys); }

            /// <summary>Check box states for tree views: unchecked, checked, indeterminate.</summary>
            public static ImageList CreateCheckBoxIconList()
            {
                ImageList list = new ImageList();
                list.ImageSize = new Size(DpiHelper.ToDevice(16), DpiHelper.ToDevice(16));
                foreach (CheckBoxState state in new[] { CheckBoxState.UncheckedNormal, CheckBoxState.CheckedNormal, CheckBoxState.MixedNormal })
                {
                    Bitmap bitmap = new Bitmap(list.ImageSize.Width, list.ImageSize.Height);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        CheckBoxRenderer.DrawCheckBox(graphics, new Point(1, 1), state);
                    }
                    list.Images.Add(bitmap);
                }
                return list;
            }

            public static Image CreateSplash(string name)
            {
                return OtherImages[name];
            }

            /// <summary>The small icon's key for a file, by its extension: "File" when none fits.</summary>
            public static string GetFileIconKey(string fileName)
            {
                string extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
                string key = "File." + extension;
                return extension.Length > 0 && SmallImages[key] != null ? key : "File";
            }

            public static Image GetFileIcon(string fileName)
            {
                return SmallImages[GetFileIconKey(fileName)];
            }
        }

        /// <summary>The program's window icons, read from the images folder; a blank icon where none is.</summary>
        public static class Icon
        {
            private static readonly Dictionary<string, System.Drawing.Icon> icons = new Dictionary<string, System.Drawing.Icon>();

            private static System.Drawing.Icon Get(string name)
            {
                System.Drawing.Icon icon;
                if (!icons.TryGetValue(name, out icon))
                {
                    string path = Path.Combine(Directories.Images.Folder, name + ".ico");
                    try
                    {
                        icon = File.Exists(path) ? new System.Drawing.Icon(path) : null;
                    }
                    catch (Exception)
                    {
                        icon = null;
                    }
                    if (icon == null)
                    {
                        using (Bitmap blank = new Bitmap(32, 32))
                        {
                            icon = System.Drawing.Icon.FromHandle(blank.GetHicon());
                        }
                    }
                    icons[name] = icon;
                }
                return icon;
            }

            public static System.Drawing.Icon App { get { return Get("App"); } }
            public static System.Drawing.Icon Doc { get { return Get("Doc"); } }
            public static System.Drawing.Icon LocalSettings { get { return Get("LocalSettings"); } }
            public static System.Drawing.Icon Shading { get { return Get("Shading"); } }
        }

        /// <summary>The help pages' settings, read from Helps\Settings.xml.</summary>
        public static class HelpIcon
        {
            private static SettingsProvider settings;

            /// <summary>Reads Helps\Settings.xml again, for help pages edited while the program runs.</summary>
            public static void Load()
            {
                settings = new SettingsProvider();
                settings.Load(Path.Combine(Directories.Helps, "Settings.xml"));
            }

            /// <summary>
            /// The logical size a help page wants, from its "page.Width" and "page.Height" settings;
            /// Size.Empty when the page has none.
            /// </summary>
            public static Size get_Size(string page)
            {
                if (settings == null)
                {
                    Load();
                }
                return new Size(settings.GetInt32(page + ".Width", 0), settings.GetInt32(page + ".Height", 0));
            }
        }

        public static class MarkImages
        {
            public static Image InterferenceMark { get { return OtherImages["InterferenceMark"]; } }
            public static Image InterferenceMarkSeparation { get { return OtherImages["InterferenceMarkSeparation"]; } }
        }
    }
}
