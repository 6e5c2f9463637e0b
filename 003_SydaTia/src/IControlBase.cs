namespace SydaTia
{
    /// <summary>
    /// A MainWindow page that (re)loads its data when shown.
    /// </summary>
    public interface IControlBase
    {
        void Init();
    }
}
