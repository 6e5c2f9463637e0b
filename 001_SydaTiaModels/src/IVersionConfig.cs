/*
 * Supplies the client version string that CheckUpdateModel sends as VersionId.
 */
using System;

namespace SydaTia.Models {
    public interface IVersionConfig {
        string Version { get; }
    }
}
