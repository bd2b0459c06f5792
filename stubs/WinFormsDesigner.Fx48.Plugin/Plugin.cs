// Stand-in for the WinFormsDesigner.Fx48 form designer's plug-in interfaces: only what AdgvAdapter uses.
using System;
using System.Windows.Forms;

namespace WinFormsDesigner.Fx48.Plugin
{
    /// <summary>Marks a plug-in class as the adapter of the control type it names; the designer finds adapters by it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ControlAdapterAttribute : Attribute
    {
        public ControlAdapterAttribute(Type controlType)
        {
            ControlType = controlType;
        }

        public Type ControlType { get; }
    }

    public interface IControlAdapter
    {
        Type TargetControlType { get; }

        Control CloneForPreview(Control source);
    }

    public interface ICodegenAdapter
    {
        string GenerateInitCode(Control control);
    }

    public interface ICodegenStrategyAdapter
    {
        bool ShouldForceSerializeAll(Control control);
    }

    public interface IPreviewAdapter
    {
        bool TryFormatSpecialValue(Control control, object value, out string outCode);
    }

    public interface IDesignTimeBehaviorAdapter
    {
        void OnControlCreated(Control control);

        void OnPropertyChanged(Control control, string propertyName);

        void OnLayoutLoaded(Control control);
    }

    public interface IDataSourceBindingAdapter
    {
        void BeforeSetDataSource(Control grid);

        void AfterSetDataSource(Control grid);
    }
}
