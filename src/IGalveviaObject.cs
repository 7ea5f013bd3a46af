/*
 * Contract for named objects that write and read themselves as text and carry a deletion flag.
 */
using System;
using System.IO;

namespace XnaAnimationCreator {
    public interface IGalveviaObject {
        String Name { get; }
        bool ShouldBeDeleted { get; set; }
        void WriteInfoInFile(TextWriter w);
        void ReadInfoFromFile(TextReader r);
        string FileTag {get;}
    }
}
