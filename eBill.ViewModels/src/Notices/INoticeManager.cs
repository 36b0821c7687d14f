using System.Collections.Generic;
using System.Threading.Tasks;
using eBill.Models;

namespace eBill.ViewModels.Notices
{
    /// <summary>
    /// Keeps which bill notices the user has read.
    /// </summary>
    public interface INoticeManager
    {
        Task<List<NoticeWrapper>> LoadNotices(BillStuffer billStuffer);

        Task<List<NoticeWrapper>> LoadNotices(List<BillStuffer> billStuffers);

        Task MarkNoticeRead(NoticeWrapper wrapper);
    }
}
