/*
 * Declares a disposable registry of IFileShare instances, retrievable by share name or as a list.
 */
using System.Collections.Generic;

namespace GalbeRel.AutomationCore.FileShare
{
    public interface IFileShareManager : System.IDisposable
    {
        bool Register(IFileShare fileShare);
        IFileShare GetFileShare(string shareName);
        List<IFileShare> GetFileShares();
    }
}
