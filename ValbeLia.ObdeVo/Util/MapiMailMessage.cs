/*
 * Collects a subject, body, recipient addresses and attachment paths, then passes them to
 * MAPISendMail with the logon-UI and dialog flags set. ShowDialog runs Send on a new STA thread
 * and blocks on Join, so the caller waits for the dialog and gets any captured exception back on
 * its own thread. Send copies the recipient and file lists into blocks of sequential structs in
 * HGlobal memory and points the message struct at them. It frees those blocks in a finally,
 * whether the call succeeds, is cancelled or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace ValbeLia.ObdeVo.Util
{
    /// <summary>
    /// An e-mail handed to the user's mail program through Simple MAPI (MAPISendMail in
    /// MAPI32.DLL). ShowDialog opens it there for the user to review and send.
    /// </summary>
    public class MapiMailMessage
    {
        #region Constants
        /// <summary>
        /// MapiLogonUi and MapiDialog are bit flags ORed together for MAPISendMail; MapiTo is a
        /// recipient class, while the last two are return codes, so MapiTo and MapiUserAbort
        /// sharing the value 1 is no clash.
        /// </summary>
        private const int MapiLogonUi = 0x00000001;
        private const int MapiDialog = 0x00000008;
        private const int MapiTo = 1;
        private const int SuccessSuccess = 0;
        private const int MapiUserAbort = 1;
        #endregion //Constants

        public MapiMailMessage(string subject)
            : this(subject, string.Empty)
        {
        }

        /// <summary>
        /// Subject and body are stored exactly as given; neither is checked here.
        /// </summary>
        public MapiMailMessage(string subject, string body)
        {
            Subject = subject;
            Body = body;
        }

        public string Subject { get; private set; }

        public string Body { get; private set; }

        /// <summary>
        /// E-mail addresses, each sent as a "To" recipient.
        /// </summary>
        public List<string> Recipients { get; } = new List<string>();

        /// <summary>
        /// Full paths of the files to attach.
        /// </summary>
        public List<string> Files { get; } = new List<string>();

        /// <summary>
        /// Shows the message in the mail program's dialog and returns when the dialog closes.
        /// Simple MAPI wants a single-threaded apartment, so the call runs on a thread of its own;
        /// a failure, other than the user cancelling, is thrown here.
        /// </summary>
        public void ShowDialog()
        {
            // The worker thread writes this through the closure, and it is read only after Join,
            // so the two threads never touch it at once.
            ExceptionDispatchInfo error = null;

            var thread = new Thread(() =>
            {
                try
                {
                    Send();
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            });
            // The apartment state must be set before Start, because Thread rejects the change once
            // the thread is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // Rethrowing through ExceptionDispatchInfo keeps the stack trace from the worker
            // thread instead of starting a new one here.
            error?.Throw();
        }

        private void Send()
        {
            var recipients = new List<MapiRecipDesc>();
            foreach (var recipient in Recipients)
            {
                recipients.Add(new MapiRecipDesc { recipClass = MapiTo, name = recipient, address = "SMTP:" + recipient });
            }

            var files = new List<MapiFileDesc>();
            foreach (var file in Files)
            {
                // A position of -1 keeps the attachment out of the body text, and only the file
                // name is shown, so "C:\Reports\a.pdf" appears as "a.pdf".
                files.Add(new MapiFileDesc { position = -1, path = file, name = Path.GetFileName(file) });
            }

            // recipCount and fileCount must equal the number of structs in each block, or MAPI
            // would read past the allocations.
            var message = new MapiMessage
            {
                subject = Subject,
                noteText = Body,
                recipCount = recipients.Count,
                recips = ToUnmanaged(recipients),
                fileCount = files.Count,
                files = ToUnmanaged(files)
            };

            try
            {
                var result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                // A user cancel counts as success, so closing the dialog without sending never
                // raises an error.
                if (result != SuccessSuccess && result != MapiUserAbort)
                {
                    throw new InvalidOperationException(string.Format("MAPISendMail failed with MAPI error {0}.", result));
                }
            }
            finally
            {
                // Freeing with the same list counts used when allocating releases exactly the
                // structs ToUnmanaged wrote.
                FreeUnmanaged<MapiRecipDesc>(message.recips, recipients.Count);
                FreeUnmanaged<MapiFileDesc>(message.files, files.Count);
            }
        }

        /// <summary>
        /// Packs items back to back in one HGlobal block: with three items of size s they sit at
        /// offsets 0, s and 2s. An empty list gives IntPtr.Zero, which MAPI receives alongside a
        /// count of 0.
        /// </summary>
        private static IntPtr ToUnmanaged<T>(List<T> items)
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }

            var size = Marshal.SizeOf<T>();
            var block = Marshal.AllocHGlobal(size * items.Count);
            for (var i = 0; i < items.Count; i++)
            {
                // fDeleteOld is false because the fresh block holds no earlier structures;
                // StructureToPtr allocates unmanaged copies of each string field.
                Marshal.StructureToPtr(items[i], block + i * size, false);
            }

            return block;
        }

        /// <summary>
        /// Must be called with the same T and count that ToUnmanaged used; a zero pointer from an
        /// empty list is skipped.
        /// </summary>
        private static void FreeUnmanaged<T>(IntPtr block, int count)
        {
            if (block == IntPtr.Zero)
            {
                return;
            }

            var size = Marshal.SizeOf<T>();
            for (var i = 0; i < count; i++)
            {
                // DestroyStructure releases the string copies held by each element before the
                // block itself is freed.
                Marshal.DestroyStructure<T>(block + i * size);
            }

            Marshal.FreeHGlobal(block);
        }

        #region Simple MAPI
        /// <summary>
        /// Ansi marshalling makes every string field an ANSI char pointer, which is what this entry
        /// point reads.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Field order and types must match the native message struct exactly; fields never set are
        /// passed as null or zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationId;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int entryIdSize;
            public IntPtr entryId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr fileType;
        }
        #endregion // Simple MAPI
    }
}
