/*
 * Checks that ChatAttachmentDto sorts a file by the extension of FileName, case-insensitively, so
 * "Photo.JPG" counts as an image. It also checks that an image is not "any other document", that
 * an unlisted extension is, and that a missing name has no kind.
 */
using DorriVo.Entities.DTOs.Chat;
using Xunit;

namespace DorriVo.Entities.Tests
{
    public class ChatAttachmentDtoTests
    {
        [Fact]
        public void FileKindComesFromTheConfiguredExtensionLists()
        {
            var photo = new ChatAttachmentDto { FileName = "Photo.JPG" };
            Assert.True(photo.IsImage);
            Assert.False(photo.IsAnyOtherDocument);

            Assert.True(new ChatAttachmentDto { FileName = "minutes.pdf" }.IsPDF);
            // .bin is on none of the configured lists, so it falls into "any other document".
            Assert.True(new ChatAttachmentDto { FileName = "dump.bin" }.IsAnyOtherDocument);
            // A missing name is no kind at all, not even "other".
            Assert.False(new ChatAttachmentDto().IsAnyOtherDocument);
        }
    }
}
