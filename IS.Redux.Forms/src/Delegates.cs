using System;

namespace IS.Redux.Forms
{
    /// <summary> Creates an instance of a page or view model type. </summary>
    public delegate object ObjectFactory(Type type);

    /// <summary> The page registered for a view model type, or null to use the name mappings. </summary>
    public delegate Type GetPageType(Type viewModelType);

    /// <summary> The view model registered for a page type, or null to use the name mappings. </summary>
    public delegate Type GetViewModelType(Type pageType);
}
