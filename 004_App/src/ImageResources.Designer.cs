/// <summary>
///   지역화된 문자열 등을 찾기 위한 강력한 형식의 리소스 클래스입니다.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ImageResources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal ImageResources() {
    }
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager(StringTable.GetString(786498991), typeof(ImageResources).Assembly);
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        return resourceCulture;
    }
    
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo culture) {
        resourceCulture = culture;
    }

    internal static System.Drawing.Bitmap GetBitmap01() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498980), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap02() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786499027), resourceCulture)));
    }

    internal static System.Drawing.Icon GetIcon01() {
        return ((global::System.Drawing.Icon)(GetResourceManager().GetObject(StringTable.GetString(786499012), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap03() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786499059), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap04() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498838), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap05() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498870), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap06() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498906), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap07() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498882), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap08() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498929), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap09() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498717), resourceCulture)));
    }

    internal static System.Drawing.Icon GetIcon02() {
        return ((global::System.Drawing.Icon)(GetResourceManager().GetObject(StringTable.GetString(786498699), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap10() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498751), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap11() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498736), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap12() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498781), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap13() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498759), resourceCulture)));
    }

    internal static System.Drawing.Icon GetIcon03() {
        return ((global::System.Drawing.Icon)(GetResourceManager().GetObject(StringTable.GetString(786498803), resourceCulture)));
    }

    internal static System.Drawing.Bitmap GetBitmap14() {
        return ((global::System.Drawing.Bitmap)(GetResourceManager().GetObject(StringTable.GetString(786498787), resourceCulture)));
    }
}
