namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// View model base with ObdeVo's names. Kept in GalvoTor so that ObdeVo stays free of WPF.
    /// </summary>
    public abstract class ViewModel : GalvoTor.Framework.ViewModel
    {
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }
    }
}
