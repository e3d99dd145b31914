/*
 * File entry. Size and ModifiedAt are nullable, so an implementation may leave them unset.
 */
using System;

namespace ValleLia.Web.CloudStorage
{
    public interface IFile : IEntry
    {
        string Extension { get; }
        ulong? Size { get; }
        DateTimeOffset? ModifiedAt { get; }
        string Hash { get; }
    }
}
