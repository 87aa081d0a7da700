namespace WLSDMonitor.Properties;

[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
{
    public Settings()
    {
    }

    private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e)
    {
    }

    private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
    {
    }

    public static Settings Default
    {
        get => defaultInstance;
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("400")]
    public double MainWindow_Width
    {
        get
        {
            return ((double)(this["MainWindow_Width"]));
        }

        set
        {
            this["MainWindow_Width"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("471")]
    public double MainWindow_Height
    {
        get
        {
            return ((double)(this["MainWindow_Height"]));
        }

        set
        {
            this["MainWindow_Height"] = value;
        }
    }
    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("0")]
    public double MainWindow_Left
    {
        get
        {
            return ((double)(this["MainWindow_Left"]));
        }

        set
        {
            this["MainWindow_Left"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("0")]
    public double MainWindow_Top
    {
        get
        {
            return ((double)(this["MainWindow_Top"]));
        }

        set
        {
            this["MainWindow_Top"] = value;
        }
    }

    [global::System.Configuration.UserScopedSettingAttribute()]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Configuration.DefaultSettingValueAttribute("False")]
    public bool IsDevideByDepartment
    {
        get
        {
            return ((bool)(this["IsDevideByDepartment"]));
        }
        set
        {
            this["IsDevideByDepartment"] = value;
        }
    }

    private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
}
