/*
 * Serves as both the notice model shown in the app and the SQLite row that records a read notice.
 * Its constructors copy notice fields from a server BillStuffer or from another wrapper, setting
 * the read flag explicitly.
 */
using eBill.Models;
using Newtonsoft.Json;
using SQLite;
using System;

namespace eBill.ViewModels.Notices
{
    public class NoticeWrapper
    {
        public String DownloadUrl { get; set; }
        public Boolean IsRead { get; set; }

        /// <summary>
        /// One row per label: storing a wrapper whose label already exists overwrites it, even when
        /// the size differs.
        /// </summary>
        [PrimaryKey]
        public String Label { get; set; }

        public Int64 SizeInBytes { get; set; }
        public String Description { get; set; }
        public String CustomIconUrl { get; set; }
        public Int32 DisplayOrder { get; set; }

        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows when reading a table.
        /// </summary>
        public NoticeWrapper()
        {
        }

        public NoticeWrapper(BillStuffer stuffer, Boolean isRead)
        {
            DownloadUrl = stuffer.DownloadUrl;
            SizeInBytes = stuffer.SizeInBytes;
            Label = stuffer.Label;
            Description = stuffer.Description;
            CustomIconUrl = stuffer.CustomIconUrl;
            DisplayOrder = stuffer.DisplayOrder;
            IsRead = isRead;
        }

        /// <summary>
        /// Copies every field but takes a new read flag, leaving the source wrapper unchanged.
        /// </summary>
        public NoticeWrapper(NoticeWrapper other, Boolean isRead)
        {
            DownloadUrl = other.DownloadUrl;
            SizeInBytes = other.SizeInBytes;
            Label = other.Label;
            Description = other.Description;
            CustomIconUrl = other.CustomIconUrl;
            DisplayOrder = other.DisplayOrder;
            IsRead = isRead;
        }
    }
}
