/*
 * Describes one downloadable bill insert: its URL, size in bytes, label, description, custom icon
 * URL and display order.
 */
using System.Diagnostics.CodeAnalysis;

namespace eBill.Models;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class BillStuffer
{
    public string DownloadUrl { get; set; }

    public long SizeInBytes { get; set; }

    public string Label { get; set; }

    public string Description { get; set; }

    public string CustomIconUrl { get; set; }

    public int DisplayOrder { get; set; }
}
