/*
 * Creates or deletes a per-user Start-menu .lnk whose bytes are written by hand: a header, a block
 * holding the entry assembly's path, and a property store holding the app ID. A file already at
 * the path is never rewritten.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace TransformLib
{
    // The Start-menu shortcut, with the AppUserModelID, that Windows toasts need; written in the Shell Link format (MS-SHLLINK).
    public static class LibToastInstaller
    {
        private static string ShortcutPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Microsoft", "Windows", "Start Menu", "Programs", "BRIVERIA Flip.lnk");
            }
        }

        public static bool TryCreateToastShortcut()
        {
            string shortcut = ShortcutPath;
            // An existing file is left untouched and reported as false, whatever its contents.
            if (File.Exists(shortcut))
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(shortcut));
            string target = Assembly.GetEntryAssembly().Location;
            byte[] id = Encoding.Unicode.GetBytes("BRIVERIA.Flip\0");

            using (BinaryWriter writer = new BinaryWriter(File.Create(shortcut)))
            {
                // ShellLinkHeader: LinkFlags HasExpString | IsUnicode, ShowCommand SW_SHOWNORMAL
                writer.Write(0x4C);
                writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                writer.Write(0x200 | 0x80);
                // Zeroed file attributes, three timestamps, file size and icon index.
                writer.Write(new byte[36]);
                writer.Write(1);
                // Zeroed hot key and reserved fields close the header.
                writer.Write(new byte[12]);

                // EnvironmentVariableDataBlock: the target
                writer.Write(0x314);
                writer.Write(0xA0000001);
                // 260 bytes of ANSI path, then 520 of UTF-16 path; leftover zero bytes end each
                // string, and the 0x314 size counts these 780 plus the size and signature.
                byte[] targets = new byte[780];
                Encoding.Default.GetBytes(target, 0, target.Length, targets, 0);
                Encoding.Unicode.GetBytes(target, 0, target.Length, targets, 260);
                writer.Write(targets);

                // PropertyStoreDataBlock: System.AppUserModel.ID (property 5) as VT_LPWSTR
                int value = 17 + id.Length;
                // For the 28-byte ID "BRIVERIA.Flip\0": value is 45 (size, property id, reserved
                // byte, type, char count, string), storage 73 adds its size, signature, GUID and
                // the closing zero, and the block 85 adds size, signature and terminator.
                int storage = 28 + value;
                writer.Write(12 + storage);
                writer.Write(0xA0000009);
                writer.Write(storage);
                writer.Write(0x53505331);
                writer.Write(new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3").ToByteArray());
                writer.Write(value);
                writer.Write(5);
                writer.Write((byte)0);
                writer.Write(0x1F);
                writer.Write(id.Length / 2);
                writer.Write(id);
                writer.Write(0);
                writer.Write(0);

                // TerminalBlock
                writer.Write(0);
            }
            return true;
        }

        public static void DeleteToastShortcut()
        {
            File.Delete(ShortcutPath);
        }
    }
}
