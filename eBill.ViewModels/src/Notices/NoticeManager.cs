/*
 * Reconciles the notices offered by the server with rows stored in SQLite. A notice counts as read
 * when a row with the same label and size exists, and rows with no matching notice are deleted.
 * MarkNoticeRead writes a wrapper row, so the next load reports that notice as read.
 */
using eBill.Models;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace eBill.ViewModels.Notices
{
    public class NoticeManager : INoticeManager
    {
        private SQLiteAsyncConnection Connection { get; }

        public NoticeManager(SQLiteAsyncConnection connection)
        {
            Connection = connection;
        }

        public Task<List<NoticeWrapper>> LoadNotices(BillStuffer billStuffer)
        {
            return LoadNotices(new List<BillStuffer>{ billStuffer });
        }

        public async Task<List<NoticeWrapper>> LoadNotices(List<BillStuffer> billStuffers)
        {
            var currentNotices = new List<NoticeWrapper>();
            // All stored rows are loaded once and matched in memory.
            var existingNotices = await Connection.Table<NoticeWrapper>().ToListAsync();

            foreach (var stuffer in billStuffers)
            {
                // Both label and size must match, so a notice re-issued under the same label with
                // a new size counts as unread.
                var existingItem = existingNotices.FirstOrDefault(w => w.Label == stuffer.Label && w.SizeInBytes == stuffer.SizeInBytes);

                if (existingItem != null)
                {
                    currentNotices.Add(new NoticeWrapper(stuffer, true));

                    // Removing the match leaves only stale rows in the list. It also means a
                    // second stuffer with the same label and size finds no row and comes back
                    // unread.
                    existingNotices.Remove(existingItem);
                }
                else
                {
                    currentNotices.Add(new NoticeWrapper(stuffer, false));
                }
            }

            // Each leftover row matched no current notice and is deleted one call at a time.
            foreach (var notice in existingNotices)
            {
                await Connection.DeleteAsync(notice);
            }

            return currentNotices;
        }

        public async Task MarkNoticeRead(NoticeWrapper wrapper)
        {
            // Label is the primary key, so this replaces any row with the same label. LoadNotices
            // treats a row's presence alone as read and ignores the stored IsRead value.
            await Connection.InsertOrReplaceAsync(wrapper);
        }
    }
}
