/*
 * A type of file that a file picker offers: its description and its extensions without the dot
 * (Extensions.SetFilter turns them into the dialog's filter, "*.*" when there are none).
 */
using System;

namespace Fusion {

public sealed class FileType {

    public FileType(string description, params string[] extensions) {
        Description = description;
        Extensions  = extensions ?? new string[0];
    }

    public string   Description { get; private set; }
    public string[] Extensions  { get; private set; }

}

}
