namespace Kassa.Properties {
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class Resources {
		private static System.Resources.ResourceManager resourceMan;
		private static System.Globalization.CultureInfo resourceCulture;
		internal Resources() {
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new System.Resources.ResourceManager("Kassa.Properties.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}
		public static System.IO.UnmanagedMemoryStream _0 { get { return ResourceManager.GetStream("_0", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _1 { get { return ResourceManager.GetStream("_1", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _2 { get { return ResourceManager.GetStream("_2", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _3 { get { return ResourceManager.GetStream("_3", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _4 { get { return ResourceManager.GetStream("_4", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _5 { get { return ResourceManager.GetStream("_5", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _6 { get { return ResourceManager.GetStream("_6", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _7 { get { return ResourceManager.GetStream("_7", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _8 { get { return ResourceManager.GetStream("_8", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream _9 { get { return ResourceManager.GetStream("_9", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream A { get { return ResourceManager.GetStream("A", resourceCulture); } }
		public static System.Drawing.Bitmap apply24 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("apply24", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream B { get { return ResourceManager.GetStream("B", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream beep29 { get { return ResourceManager.GetStream("beep29", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream but10_Err { get { return ResourceManager.GetStream("but10_Err", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream C { get { return ResourceManager.GetStream("C", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream D { get { return ResourceManager.GetStream("D", resourceCulture); } }
		public static System.Drawing.Bitmap FileOpen24 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FileOpen24", resourceCulture); } }
		public static System.Drawing.Bitmap FolderOpen24 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("FolderOpen24", resourceCulture); } }
		public static System.Drawing.Bitmap Insert24 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Insert24", resourceCulture); } }
		public static System.Drawing.Bitmap Kassa256 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Kassa256", resourceCulture); } }
		public static System.Drawing.Bitmap KassaHandy_apk_QR { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("KassaHandy_apk_QR", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream p { get { return ResourceManager.GetStream("p", resourceCulture); } }
		public static System.Drawing.Bitmap pin32 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pin32", resourceCulture); } }
		public static System.Drawing.Bitmap pinGrau32t { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("pinGrau32t", resourceCulture); } }
		public static System.IO.UnmanagedMemoryStream s { get { return ResourceManager.GetStream("s", resourceCulture); } }
	}
}
