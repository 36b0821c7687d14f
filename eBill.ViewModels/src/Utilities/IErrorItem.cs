using System;
using Reactive.Bindings;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// An item of an EditableList: reports whether it has validation errors or unsaved changes.
    /// </summary>
    public interface IErrorItem : IDisposable
    {
        ReadOnlyReactiveProperty<bool> HasErrors { get; }

        ReadOnlyReactiveProperty<bool> HasChanges { get; }
    }

    /// <summary>
    /// A property that reports whether its value differs from where it started.
    /// </summary>
    public interface ITracerProperty
    {
        IReadOnlyReactiveProperty<bool> HasChanges { get; }
    }
}
