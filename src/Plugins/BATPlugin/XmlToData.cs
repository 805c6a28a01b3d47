/*
 * Parses an XML text of action requests into a list of ActionRequest objects, each holding a
 * destination, an action ID, an action and a RequestParameter. The constructor fills three lookup
 * tables once per instance: destination names, "destination;action" composite keys and key names
 * with numeric codes. GetRequestInfo loads the text, checks the root element, walks each
 * ActionRequest child and resolves its Destination and Action text against those tables. On a
 * loading failure it returns null, and ErrorMessage holds the reason until the next call. The
 * caller reads ErrorMessage after each call, and must check each request for INVALID values,
 * because unknown names still produce entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using Evvinor.Interface.Framework;

namespace Evvinor.Plugin.BATPlugin
{
    /// <summary>
    /// Builds its lookup tables in the constructor and then reuses them for every call to
    /// GetRequestInfo, so one instance can parse many XML texts. Only _errorMsg changes between
    /// calls.
    /// </summary>
    public class XmlToData
    {
        /// <summary>
        /// Used in two places: to join destination and action into a single _dicAction key, and to
        /// split the text of a FileList parameter into separate file names.
        /// </summary>
        protected const char _semicolon = ';';
        /// <summary>
        /// Holds the message of the most recent GetRequestInfo call. It is reset to empty at the
        /// start of each call and is never cleared by anything else.
        /// </summary>
        protected string _errorMsg = String.Empty;
        /// <summary>
        /// Maps upper-case destination text, as read from a Destination element, to a
        /// BATDestination. Lookups upper-case the input first, so XML values match whatever their
        /// case, as long as every key here stays upper-case.
        /// </summary>
        protected Dictionary<string, BATDestination> _dicDestination = new Dictionary<string,BATDestination>();
        /// <summary>
        /// Maps "DESTINATION;ACTION" composite keys to a BATAction. The same action word can mean
        /// different actions under different destinations, for example "PC/MUSIC;IMPORT" versus
        /// "DEVICE/MUSIC;IMPORT".
        /// </summary>
        protected Dictionary<string, BATAction> _dicAction = new Dictionary<string,BATAction>();
        /// <summary>
        /// Maps upper-case key names to ushort codes for the COMMON/PRESSKEY request. Several names
        /// may share one code, but each name may appear only once.
        /// </summary>
        protected Dictionary<string, ushort> _dicKeyCode = new Dictionary<string,ushort>();

        //=========================================================
        // Constructor
        //=========================================================
        public XmlToData()
        {
            // Dictionary.Add throws on a duplicate key, so adding a name that is already present
            // makes the constructor itself throw. A request with no Destination element leaves its
            // text empty, and that finds this INVALID entry.
            _dicDestination.Add(String.Empty, BATDestination.INVALID);
            _dicDestination.Add("PC/MUSIC", BATDestination.HOST_MUSIC);
            _dicDestination.Add("PC/PHOTO", BATDestination.HOST_PHOTO);
            _dicDestination.Add("PC/VIDEO", BATDestination.HOST_VIDEO);
            _dicDestination.Add("PC/EBOOK", BATDestination.HOST_EBOOK);
            _dicDestination.Add("DEVICE/MAIN", BATDestination.DEVICE_MAIN);
            _dicDestination.Add("TRANSFER", BATDestination.TRANSFER);
            _dicDestination.Add("SYNC", BATDestination.SYNC);
            _dicDestination.Add("DEVICE/MUSIC", BATDestination.DEVICE_MUSIC);
            _dicDestination.Add("DEVICE/PHOTO", BATDestination.DEVICE_PHOTO);
            _dicDestination.Add("DEVICE/VIDEO", BATDestination.DEVICE_VIDEO);
            _dicDestination.Add("DEVICE/EBOOK", BATDestination.DEVICE_EBOOK);
            _dicDestination.Add("DEVICE/CONTACTS", BATDestination.DEVICE_CONTACTS);
            _dicDestination.Add("DEVICE/BACKUP", BATDestination.DEVICE_BACKUP);
            _dicDestination.Add("PC/MULTIMEDIA", BATDestination.HOST_MULTIMEDIA);
            _dicDestination.Add("DEVICE/MULTIMEDIA", BATDestination.DEVICE_MULTIMEDIA);
            _dicDestination.Add("COMMON", BATDestination.COMMON);

            // The key for a request with neither Destination nor Action is just the separator,
            // ";", and it resolves here to INVALID. Any other combination that is not listed also
            // ends up as INVALID, through the fallback in GetRequestInfo.
            _dicAction.Add(String.Empty + _semicolon + String.Empty, BATAction.INVALID);

            // Every key is written as destination + separator + action word. A new action must use
            // the exact destination spelling from _dicDestination, or no request can reach it,
            // because GetRequestInfo builds its lookup key from the same upper-cased Destination
            // text.
            _dicAction.Add("PC/MUSIC" + _semicolon + "IMPORT", BATAction.HOST_MUSIC_IMPORT);
            _dicAction.Add("PC/MUSIC" + _semicolon + "DELETE", BATAction.HOST_MUSIC_DELETE);
            _dicAction.Add("PC/MUSIC" + _semicolon + "DELETEALL", BATAction.HOST_MUSIC_DELETEALL);
            _dicAction.Add("PC/MUSIC" + _semicolon + "ADDLIST", BATAction.HOST_MUSIC_ADDLIST);
            _dicAction.Add("PC/MUSIC" + _semicolon + "DELETELIST", BATAction.HOST_MUSIC_DELETELIST);
            _dicAction.Add("PC/MUSIC" + _semicolon + "DELETEALLLIST", BATAction.HOST_MUSIC_DELETEALLLIST);
            _dicAction.Add("PC/MUSIC" + _semicolon + "ADDTOLIST", BATAction.HOST_MUSIC_ADDTOLIST);
            _dicAction.Add("PC/MUSIC" + _semicolon + "ADDALLTOLIST", BATAction.HOST_MUSIC_ADDALLTOLIST);
            _dicAction.Add("PC/MUSIC" + _semicolon + "TRANSFERTODEVICE", BATAction.HOST_MUSIC_TRANSFERTODEVICE);
            _dicAction.Add("PC/MUSIC" + _semicolon + "PLAY", BATAction.HOST_MUSIC_PLAY);
            _dicAction.Add("PC/MUSIC" + _semicolon + "STOP", BATAction.HOST_MUSIC_STOP);
            _dicAction.Add("PC/MUSIC" + _semicolon + "SHOWOVERLAP", BATAction.HOST_MUSIC_SHOWOVERLAP);
            _dicAction.Add("PC/MUSIC" + _semicolon + "SHOWALL", BATAction.HOST_MUSIC_SHOWALL);

            _dicAction.Add("PC/PHOTO" + _semicolon + "IMPORT", BATAction.HOST_PHOTO_IMPORT);
            _dicAction.Add("PC/PHOTO" + _semicolon + "DELETE", BATAction.HOST_PHOTO_DELETE);
            _dicAction.Add("PC/PHOTO" + _semicolon + "DELETEALL", BATAction.HOST_PHOTO_DELETEALL);
            _dicAction.Add("PC/PHOTO" + _semicolon + "ADDLIST", BATAction.HOST_PHOTO_ADDLIST);
            _dicAction.Add("PC/PHOTO" + _semicolon + "DELETELIST", BATAction.HOST_PHOTO_DELETELIST);
            _dicAction.Add("PC/PHOTO" + _semicolon + "DELETEALLLIST", BATAction.HOST_PHOTO_DELETEALLLIST);
            _dicAction.Add("PC/PHOTO" + _semicolon + "ADDTOLIST", BATAction.HOST_PHOTO_ADDTOLIST);
            _dicAction.Add("PC/PHOTO" + _semicolon + "ADDALLTOLIST", BATAction.HOST_PHOTO_ADDALLTOLIST);
            _dicAction.Add("PC/PHOTO" + _semicolon + "TRANSFERTODEVICE", BATAction.HOST_PHOTO_TRANSFERTODEVICE);
            _dicAction.Add("PC/PHOTO" + _semicolon + "OPEN", BATAction.HOST_PHOTO_OPEN);
            _dicAction.Add("PC/PHOTO" + _semicolon + "CLOSE", BATAction.HOST_PHOTO_CLOSE);
            _dicAction.Add("PC/PHOTO" + _semicolon + "SHOWOVERLAP", BATAction.HOST_PHOTO_SHOWOVERLAP);
            _dicAction.Add("PC/PHOTO" + _semicolon + "SHOWALL", BATAction.HOST_PHOTO_SHOWALL);

            _dicAction.Add("PC/VIDEO" + _semicolon + "IMPORT", BATAction.HOST_VIDEO_IMPORT);
            _dicAction.Add("PC/VIDEO" + _semicolon + "DELETE", BATAction.HOST_VIDEO_DELETE);
            _dicAction.Add("PC/VIDEO" + _semicolon + "DELETEALL", BATAction.HOST_VIDEO_DELETEALL);
            _dicAction.Add("PC/VIDEO" + _semicolon + "ADDLIST", BATAction.HOST_VIDEO_ADDLIST);
            _dicAction.Add("PC/VIDEO" + _semicolon + "DELETELIST", BATAction.HOST_VIDEO_DELETELIST);
            _dicAction.Add("PC/VIDEO" + _semicolon + "DELETEALLLIST", BATAction.HOST_VIDEO_DELETEALLLIST);
            _dicAction.Add("PC/VIDEO" + _semicolon + "ADDTOLIST", BATAction.HOST_VIDEO_ADDTOLIST);
            _dicAction.Add("PC/VIDEO" + _semicolon + "ADDALLTOLIST", BATAction.HOST_VIDEO_ADDALLTOLIST);
            _dicAction.Add("PC/VIDEO" + _semicolon + "TRANSFERTODEVICE", BATAction.HOST_VIDEO_TRANSFERTODEVICE);
            _dicAction.Add("PC/VIDEO" + _semicolon + "PLAY", BATAction.HOST_VIDEO_PLAY);
            _dicAction.Add("PC/VIDEO" + _semicolon + "STOP", BATAction.HOST_VIDEO_STOP);
            _dicAction.Add("PC/VIDEO" + _semicolon + "CONVERT", BATAction.HOST_VIDEO_CONVERT);
            _dicAction.Add("PC/VIDEO" + _semicolon + "SHOWOVERLAP", BATAction.HOST_VIDEO_SHOWOVERLAP);
            _dicAction.Add("PC/VIDEO" + _semicolon + "SHOWALL", BATAction.HOST_VIDEO_SHOWALL);

            _dicAction.Add("PC/EBOOK" + _semicolon + "IMPORT", BATAction.HOST_EBOOK_IMPORT);
            _dicAction.Add("PC/EBOOK" + _semicolon + "DELETE", BATAction.HOST_EBOOK_DELETE);
            _dicAction.Add("PC/EBOOK" + _semicolon + "DELETEALL", BATAction.HOST_EBOOK_DELETEALL);
            _dicAction.Add("PC/EBOOK" + _semicolon + "TRANSFERTODEVICE", BATAction.HOST_EBOOK_TRANSFERTODEVICE);
            _dicAction.Add("PC/EBOOK" + _semicolon + "ADDCOVER", BATAction.HOST_EBOOK_ADDCOVER);
            _dicAction.Add("PC/EBOOK" + _semicolon + "REMOVECOVER", BATAction.HOST_EBOOK_REMOVECOVER);

            // DEVICE/MAIN has only these two actions. Any other action word under it resolves to
            // INVALID, while the destination itself still resolves to DEVICE_MAIN.
            _dicAction.Add("DEVICE/MAIN" + _semicolon + "GETMEMINFO", BATAction.DEVICE_MAIN_GETMEMINFO);
            _dicAction.Add("DEVICE/MAIN" + _semicolon + "DISCONNECT", BATAction.DEVICE_MAIN_DISCONNECT);

            _dicAction.Add("TRANSFER" + _semicolon + "LIST", BATAction.TRANSFER_LIST);
            _dicAction.Add("TRANSFER" + _semicolon + "TRANSFERTODEVICE", BATAction.TRANSFER_TRANSFERTODEVICE);
            _dicAction.Add("TRANSFER" + _semicolon + "TRANSFERTOPC", BATAction.TRANSFER_TRANSFERTOPC);
            _dicAction.Add("TRANSFER" + _semicolon + "DELETE", BATAction.TRANSFER_DELETE);
            _dicAction.Add("TRANSFER" + _semicolon + "ADD", BATAction.TRANSFER_ADD);

            // SYNC requests read their settings from a Sync parameter block. That block is parsed
            // the same way whatever the action is, so SETOPTION and START both receive the same
            // fields.
            _dicAction.Add("SYNC" + _semicolon + "SETOPTION", BATAction.SYNC_SETOPTION);
            _dicAction.Add("SYNC" + _semicolon + "START", BATAction.SYNC_START);


            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "LIST", BATAction.DEVICE_MUSIC_LIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "IMPORT", BATAction.DEVICE_MUSIC_IMPORT);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "DELETE", BATAction.DEVICE_MUSIC_DELETE);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "DELETEALL", BATAction.DEVICE_MUSIC_DELETEALL);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "ADDLIST", BATAction.DEVICE_MUSIC_ADDLIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "DELETELIST", BATAction.DEVICE_MUSIC_DELETELIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "DELETEALLLIST", BATAction.DEVICE_MUSIC_DELETEALLLIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "ADDTOLIST", BATAction.DEVICE_MUSIC_ADDTOLIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "ADDALLTOLIST", BATAction.DEVICE_MUSIC_ADDALLTOLIST);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "TRANSFERTOPC", BATAction.DEVICE_MUSIC_TRANSFERTOPC);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "PLAY", BATAction.DEVICE_MUSIC_PLAY);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "STOP", BATAction.DEVICE_MUSIC_STOP);
            _dicAction.Add("DEVICE/MUSIC" + _semicolon + "TRANSFERALLTOPC", BATAction.DEVICE_MUSIC_TRANSFERALLTOPC);

            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "LIST", BATAction.DEVICE_PHOTO_LIST);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "IMPORT", BATAction.DEVICE_PHOTO_IMPORT);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "DELETE", BATAction.DEVICE_PHOTO_DELETE);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "DELETEALL", BATAction.DEVICE_PHOTO_DELETEALL);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "TRANSFERTOPC", BATAction.DEVICE_PHOTO_TRANSFERTOPC);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "OPEN", BATAction.DEVICE_PHOTO_OPEN);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "CLOSE", BATAction.DEVICE_PHOTO_CLOSE);
            _dicAction.Add("DEVICE/PHOTO" + _semicolon + "TRANSFERALLTOPC", BATAction.DEVICE_PHOTO_TRANSFERALLTOPC);

            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "LIST", BATAction.DEVICE_VIDEO_LIST);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "IMPORT", BATAction.DEVICE_VIDEO_IMPORT);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "DELETE", BATAction.DEVICE_VIDEO_DELETE);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "DELETEALL", BATAction.DEVICE_VIDEO_DELETEALL);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "TRANSFERTOPC", BATAction.DEVICE_VIDEO_TRANSFERTOPC);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "PLAY", BATAction.DEVICE_VIDEO_PLAY);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "STOP", BATAction.DEVICE_VIDEO_STOP);
            _dicAction.Add("DEVICE/VIDEO" + _semicolon + "TRANSFERALLTOPC", BATAction.DEVICE_VIDEO_TRANSFERALLTOPC);

            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "LIST", BATAction.DEVICE_EBOOK_LIST);
            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "IMPORT", BATAction.DEVICE_EBOOK_IMPORT);
            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "DELETE", BATAction.DEVICE_EBOOK_DELETE);
            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "DELETEALL", BATAction.DEVICE_EBOOK_DELETEALL);
            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "TRANSFERTOPC", BATAction.DEVICE_EBOOK_TRANSFERTOPC);
            _dicAction.Add("DEVICE/EBOOK" + _semicolon + "TRANSFERALLTOPC", BATAction.DEVICE_EBOOK_TRANSFERALLTOPC);

            _dicAction.Add("DEVICE/CONTACTS" + _semicolon + "LIST", BATAction.DEVICE_CONTACTS_LIST);
            _dicAction.Add("DEVICE/CONTACTS" + _semicolon + "IMPORT", BATAction.DEVICE_CONTACTS_IMPORT);
            _dicAction.Add("DEVICE/CONTACTS" + _semicolon + "DELETEALL", BATAction.DEVICE_CONTACTS_DELETEALL);
            _dicAction.Add("DEVICE/CONTACTS" + _semicolon + "EXPORTALL", BATAction.DEVICE_CONTACTS_EXPORTALL);
            _dicAction.Add("DEVICE/CONTACTS" + _semicolon + "TRANSFERTODEVICE", BATAction.DEVICE_CONTACTS_TRANSFERTODEVICE);

            _dicAction.Add("DEVICE/BACKUP" + _semicolon + "BACKUP", BATAction.DEVICE_BACKUP_BACKUP);
            _dicAction.Add("DEVICE/BACKUP" + _semicolon + "BACKUPALL", BATAction.DEVICE_BACKUP_BACKUPALL);
            _dicAction.Add("DEVICE/BACKUP" + _semicolon + "RESTORE", BATAction.DEVICE_BACKUP_RESTORE);
            _dicAction.Add("DEVICE/BACKUP" + _semicolon + "RESTOREALL", BATAction.DEVICE_BACKUP_RESTOREALL);

            // Each MULTIMEDIA destination is paired with a single IMPORT action, so a request such
            // as "PC/MULTIMEDIA;DELETE" yields a valid destination but an INVALID action.
            _dicAction.Add("PC/MULTIMEDIA" + _semicolon + "IMPORT", BATAction.HOST_MULTIMEDIA_IMPORT);

            _dicAction.Add("DEVICE/MULTIMEDIA" + _semicolon + "IMPORT", BATAction.DEVICE_MULTIMEDIA_IMPORT);

            // PRESSKEY is the only action whose parameter relies on _dicKeyCode. The KeyCode
            // element text is looked up in that table when the Common block is parsed.
            _dicAction.Add("COMMON" + _semicolon + "PRESSKEY", BATAction.COMMON_PRESSKEY);

            // Key names are stored in upper case because GetRequestInfo upper-cases the KeyCode
            // text before looking it up. A lower-case key added here could therefore never be
            // matched.
            _dicKeyCode.Add("LBUTTON", (ushort)0x01);
            _dicKeyCode.Add("RBUTTON", (ushort)0x02);
            _dicKeyCode.Add("CANCEL", (ushort)0x03);
            _dicKeyCode.Add("MBUTTON", (ushort)0x04);
            _dicKeyCode.Add("XBUTTON1", (ushort)0x05);
            _dicKeyCode.Add("XBUTTON2", (ushort)0x06);
            _dicKeyCode.Add("BACK", (ushort)0x08);
            _dicKeyCode.Add("TAB", (ushort)0x09);
            _dicKeyCode.Add("CLEAR", (ushort)0x0C);
            _dicKeyCode.Add("RETURN", (ushort)0x0D);
            _dicKeyCode.Add("SHIFT", (ushort)0x10);
            _dicKeyCode.Add("CONTROL", (ushort)0x11);
            _dicKeyCode.Add("MENU", (ushort)0x12);
            _dicKeyCode.Add("PAUSE", (ushort)0x13);
            _dicKeyCode.Add("CAPITAL", (ushort)0x14);

            // KANA, HANGEUL and HANGUL deliberately share one code, and so do HANJA and KANJI.
            // Only the names must be unique, so aliases can be added freely as long as no name is
            // repeated.
            _dicKeyCode.Add("KANA", (ushort)0x15);
            _dicKeyCode.Add("HANGEUL", (ushort)0x15);
            _dicKeyCode.Add("HANGUL", (ushort)0x15);
            _dicKeyCode.Add("JUNJA", (ushort)0x17);
            _dicKeyCode.Add("FINAL", (ushort)0x18);
            _dicKeyCode.Add("HANJA", (ushort)0x19);
            _dicKeyCode.Add("KANJI", (ushort)0x19);

            _dicKeyCode.Add("ESCAPE", (ushort)0x1B);
            _dicKeyCode.Add("CONVERT", (ushort)0x1C);
            _dicKeyCode.Add("NONCONVERT", (ushort)0x1D);
            _dicKeyCode.Add("ACCEPT", (ushort)0x1E);
            _dicKeyCode.Add("MODECHANGE", (ushort)0x1F);
            _dicKeyCode.Add("SPACE", (ushort)0x20);
            _dicKeyCode.Add("PRIOR", (ushort)0x21);
            _dicKeyCode.Add("NEXT", (ushort)0x22);
            _dicKeyCode.Add("END", (ushort)0x23);
            _dicKeyCode.Add("HOME", (ushort)0x24);
            _dicKeyCode.Add("LEFT", (ushort)0x25);
            _dicKeyCode.Add("UP", (ushort)0x26);
            _dicKeyCode.Add("RIGHT", (ushort)0x27);
            _dicKeyCode.Add("DOWN", (ushort)0x28);
            _dicKeyCode.Add("SELECT", (ushort)0x29);
            _dicKeyCode.Add("PRINT", (ushort)0x2A);
            _dicKeyCode.Add("EXECUTE", (ushort)0x2B);
            _dicKeyCode.Add("SNAPSHOT", (ushort)0x2C);
            _dicKeyCode.Add("INSERT", (ushort)0x2D);
            _dicKeyCode.Add("DELETE", (ushort)0x2E);
            _dicKeyCode.Add("HELP", (ushort)0x2F);

            // Digit and letter names map to codes equal to their own character values. For
            // example, "A" gives 0x41 and "0" gives 0x30, so a KeyCode of "a" upper-cases to "A"
            // and resolves to 0x41.
            _dicKeyCode.Add("0", (ushort)0x30);
            _dicKeyCode.Add("1", (ushort)0x31);
            _dicKeyCode.Add("2", (ushort)0x32);
            _dicKeyCode.Add("3", (ushort)0x33);
            _dicKeyCode.Add("4", (ushort)0x34);
            _dicKeyCode.Add("5", (ushort)0x35);
            _dicKeyCode.Add("6", (ushort)0x36);
            _dicKeyCode.Add("7", (ushort)0x37);
            _dicKeyCode.Add("8", (ushort)0x38);
            _dicKeyCode.Add("9", (ushort)0x39);

            _dicKeyCode.Add("A", (ushort)0x41);
            _dicKeyCode.Add("B", (ushort)0x42);
            _dicKeyCode.Add("C", (ushort)0x43);
            _dicKeyCode.Add("D", (ushort)0x44);
            _dicKeyCode.Add("E", (ushort)0x45);
            _dicKeyCode.Add("F", (ushort)0x46);
            _dicKeyCode.Add("G", (ushort)0x47);
            _dicKeyCode.Add("H", (ushort)0x48);
            _dicKeyCode.Add("I", (ushort)0x49);
            _dicKeyCode.Add("J", (ushort)0x4A);
            _dicKeyCode.Add("K", (ushort)0x4B);
            _dicKeyCode.Add("L", (ushort)0x4C);
            _dicKeyCode.Add("M", (ushort)0x4D);
            _dicKeyCode.Add("N", (ushort)0x4E);
            _dicKeyCode.Add("O", (ushort)0x4F);
            _dicKeyCode.Add("P", (ushort)0x50);
            _dicKeyCode.Add("Q", (ushort)0x51);
            _dicKeyCode.Add("R", (ushort)0x52);
            _dicKeyCode.Add("S", (ushort)0x53);
            _dicKeyCode.Add("T", (ushort)0x54);
            _dicKeyCode.Add("U", (ushort)0x55);
            _dicKeyCode.Add("V", (ushort)0x56);
            _dicKeyCode.Add("W", (ushort)0x57);
            _dicKeyCode.Add("X", (ushort)0x58);
            _dicKeyCode.Add("Y", (ushort)0x59);
            _dicKeyCode.Add("Z", (ushort)0x5A);

            _dicKeyCode.Add("LWIN", (ushort)0x5B);
            _dicKeyCode.Add("RWIN", (ushort)0x5C);
            _dicKeyCode.Add("APPS", (ushort)0x5D);
            _dicKeyCode.Add("SLEEP", (ushort)0x5F);

            _dicKeyCode.Add("NUMPAD0", (ushort)0x60);
            _dicKeyCode.Add("NUMPAD1", (ushort)0x61);
            _dicKeyCode.Add("NUMPAD2", (ushort)0x62);
            _dicKeyCode.Add("NUMPAD3", (ushort)0x63);
            _dicKeyCode.Add("NUMPAD4", (ushort)0x64);
            _dicKeyCode.Add("NUMPAD5", (ushort)0x65);
            _dicKeyCode.Add("NUMPAD6", (ushort)0x66);
            _dicKeyCode.Add("NUMPAD7", (ushort)0x67);
            _dicKeyCode.Add("NUMPAD8", (ushort)0x68);
            _dicKeyCode.Add("NUMPAD9", (ushort)0x69);
            _dicKeyCode.Add("MULTIPLY", (ushort)0x6A);
            _dicKeyCode.Add("ADD", (ushort)0x6B);
            _dicKeyCode.Add("SEPARATOR", (ushort)0x6C);
            _dicKeyCode.Add("SUBTRACT", (ushort)0x6D);
            _dicKeyCode.Add("DECIMAL", (ushort)0x6E);
            _dicKeyCode.Add("DIVIDE", (ushort)0x6F);

            _dicKeyCode.Add("F1", (ushort)0x70);
            _dicKeyCode.Add("F2", (ushort)0x71);
            _dicKeyCode.Add("F3", (ushort)0x72);
            _dicKeyCode.Add("F4", (ushort)0x73);
            _dicKeyCode.Add("F5", (ushort)0x74);
            _dicKeyCode.Add("F6", (ushort)0x75);
            _dicKeyCode.Add("F7", (ushort)0x76);
            _dicKeyCode.Add("F8", (ushort)0x77);
            _dicKeyCode.Add("F9", (ushort)0x78);
            _dicKeyCode.Add("F10", (ushort)0x79);
            _dicKeyCode.Add("F11", (ushort)0x7A);
            _dicKeyCode.Add("F12", (ushort)0x7B);
            _dicKeyCode.Add("F13", (ushort)0x7C);
            _dicKeyCode.Add("F14", (ushort)0x7D);
            _dicKeyCode.Add("F15", (ushort)0x7E);
            _dicKeyCode.Add("F16", (ushort)0x7F);
            _dicKeyCode.Add("F17", (ushort)0x80);
            _dicKeyCode.Add("F18", (ushort)0x81);
            _dicKeyCode.Add("F19", (ushort)0x82);
            _dicKeyCode.Add("F20", (ushort)0x83);
            _dicKeyCode.Add("F21", (ushort)0x84);
            _dicKeyCode.Add("F22", (ushort)0x85);
            _dicKeyCode.Add("F23", (ushort)0x86);
            _dicKeyCode.Add("F24", (ushort)0x87);

            _dicKeyCode.Add("NUMLOCK", (ushort)0x90);
            _dicKeyCode.Add("SCROLL", (ushort)0x91);

            // Two different names map to 0x92 here, which the table allows because it is keyed by
            // name rather than by code.
            _dicKeyCode.Add("OEM_NEC_EQUAL", (ushort)0x92);
            _dicKeyCode.Add("OEM_FJ_JISHO", (ushort)0x92);
            _dicKeyCode.Add("OEM_FJ_MASSHOU", (ushort)0x93);
            _dicKeyCode.Add("OEM_FJ_TOUROKU", (ushort)0x94);
            _dicKeyCode.Add("OEM_FJ_LOYA", (ushort)0x95);
            _dicKeyCode.Add("OEM_FJ_ROYA", (ushort)0x96);

            _dicKeyCode.Add("LSHIFT", (ushort)0xA0);
            _dicKeyCode.Add("RSHIFT", (ushort)0xA1);
            _dicKeyCode.Add("LCONTROL", (ushort)0xA2);
            _dicKeyCode.Add("RCONTROL", (ushort)0xA3);
            _dicKeyCode.Add("LMENU", (ushort)0xA4);
            _dicKeyCode.Add("RMENU", (ushort)0xA5);
            _dicKeyCode.Add("BROWSER_BACK", (ushort)0xA6);
            _dicKeyCode.Add("BROWSER_FORWARD", (ushort)0xA7);
            _dicKeyCode.Add("BROWSER_REFRESH", (ushort)0xA8);
            _dicKeyCode.Add("BROWSER_STOP", (ushort)0xA9);
            _dicKeyCode.Add("BROWSER_SEARCH", (ushort)0xAA);
            _dicKeyCode.Add("BROWSER_FAVORITES", (ushort)0xAB);
            _dicKeyCode.Add("BROWSER_HOME", (ushort)0xAC);
            _dicKeyCode.Add("VOLUME_MUTE", (ushort)0xAD);
            _dicKeyCode.Add("VOLUME_DOWN", (ushort)0xAE);
            _dicKeyCode.Add("VOLUME_UP", (ushort)0xAF);
            _dicKeyCode.Add("MEDIA_NEXT_TRACK", (ushort)0xB0);
            _dicKeyCode.Add("MEDIA_PREV_TRACK", (ushort)0xB1);
            _dicKeyCode.Add("MEDIA_STOP", (ushort)0xB2);
            _dicKeyCode.Add("MEDIA_PLAY_PAUSE", (ushort)0xB3);
            _dicKeyCode.Add("LAUNCH_MAIL", (ushort)0xB4);
            _dicKeyCode.Add("LAUNCH_MEDIA_SELECT", (ushort)0xB5);
            _dicKeyCode.Add("LAUNCH_APP1", (ushort)0xB6);
            _dicKeyCode.Add("LAUNCH_APP2", (ushort)0xB7);

            _dicKeyCode.Add("OEM_1", (ushort)0xBA);
            _dicKeyCode.Add("OEM_PLUS", (ushort)0xBB);
            _dicKeyCode.Add("OEM_COMMA", (ushort)0xBC);
            _dicKeyCode.Add("OEM_MINUS", (ushort)0xBD);
            _dicKeyCode.Add("OEM_PERIOD", (ushort)0xBE);
            _dicKeyCode.Add("OEM_2", (ushort)0xBF);
            _dicKeyCode.Add("OEM_3", (ushort)0xC0);
            _dicKeyCode.Add("OEM_4", (ushort)0xDB);
            _dicKeyCode.Add("OEM_5", (ushort)0xDC);
            _dicKeyCode.Add("OEM_6", (ushort)0xDD);
            _dicKeyCode.Add("OEM_7", (ushort)0xDE);
            _dicKeyCode.Add("OEM_8", (ushort)0xDF);
            _dicKeyCode.Add("OEM_AX", (ushort)0xE1);
            _dicKeyCode.Add("OEM_102", (ushort)0xE2);
            _dicKeyCode.Add("ICO_HELP", (ushort)0xE3);
            _dicKeyCode.Add("ICO_00", (ushort)0xE4);
            _dicKeyCode.Add("PROCESSKEY", (ushort)0xE5);
            _dicKeyCode.Add("ICO_CLEAR", (ushort)0xE6);
            _dicKeyCode.Add("PACKET", (ushort)0xE7);
            _dicKeyCode.Add("OEM_RESET", (ushort)0xE9);
            _dicKeyCode.Add("OEM_JUMP", (ushort)0xEA);
            _dicKeyCode.Add("OEM_PA1", (ushort)0xEB);
            _dicKeyCode.Add("OEM_PA2", (ushort)0xEC);
            _dicKeyCode.Add("OEM_PA3", (ushort)0xED);
            _dicKeyCode.Add("OEM_WSCTRL", (ushort)0xEE);
            _dicKeyCode.Add("OEM_CUSEL", (ushort)0xEF);
            _dicKeyCode.Add("OEM_ATTN", (ushort)0xF0);
            _dicKeyCode.Add("OEM_FINISH", (ushort)0xF1);
            _dicKeyCode.Add("OEM_COPY", (ushort)0xF2);
            _dicKeyCode.Add("OEM_AUTO", (ushort)0xF3);
            _dicKeyCode.Add("OEM_ENLW", (ushort)0xF4);
            _dicKeyCode.Add("OEM_BACKTAB", (ushort)0xF5);
            _dicKeyCode.Add("ATTN", (ushort)0xF6);
            _dicKeyCode.Add("CRSEL", (ushort)0xF7);
            _dicKeyCode.Add("EXSEL", (ushort)0xF8);
            _dicKeyCode.Add("EREOF", (ushort)0xF9);
            _dicKeyCode.Add("PLAY", (ushort)0xFA);
            _dicKeyCode.Add("ZOOM", (ushort)0xFB);
            _dicKeyCode.Add("NONAME", (ushort)0xFC);
            _dicKeyCode.Add("PA1", (ushort)0xFD);
            _dicKeyCode.Add("OEM_CLEAR", (ushort)0xFE);
        }

        //=========================================================
        // Public
        //=========================================================
        public String ErrorMessage
        {
            // Returns an empty string after a call that found at least one request. It holds a
            // "Loading XML : ..." message after a call that returned null or an empty list.
            get { return _errorMsg; }
        }

        /// <summary>
        /// Returns null when the text cannot be read, is not well-formed XML, or lacks a root
        /// ActionRequests element with children. Returns an empty list, with ErrorMessage set, when
        /// the root has no ActionRequest children. Otherwise it returns one entry per ActionRequest
        /// element, in document order.
        /// </summary>
        public List<ActionRequest> GetRequestInfo(string text)
        {
            // Cleared first so that a message left by an earlier call does not appear to belong to
            // this one.
            _errorMsg = String.Empty;

            // Each failure branch below closes exactly the readers opened so far, in reverse
            // order. That is why the early returns differ in how many Close calls they make.
            StringReader strreader = null;
            try
            {
                // A null text makes the StringReader constructor throw ArgumentNullException. That
                // case is reported through ErrorMessage and a null result rather than thrown to
                // the caller.
                strreader = new StringReader(text);
            }
            catch (Exception e)
            {
                _errorMsg = "Loading XML : " + e.Message;
                return null;
            }

            XmlReaderSettings rsettings = new XmlReaderSettings();
            // Document conformance demands a single root element, so a text made of several
            // top-level elements fails in Load below instead of being parsed partly.
            rsettings.ConformanceLevel = ConformanceLevel.Document;
            // Dropping whitespace and comments keeps them out of ChildNodes. The loops below cast
            // every child to XmlElement, so they expect element children only.
            rsettings.IgnoreWhitespace = true;
            rsettings.IgnoreComments = true;

            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(strreader, rsettings);
            }
            catch (Exception e)
            {
                _errorMsg = "Loading XML : " + e.Message;
                strreader.Close();
                return null;
            }

            XmlDocument xdoc = new XmlDocument();
            try
            {
                // Load fails on text that is not well-formed, and the parser's message is passed
                // on after the "Loading XML : " prefix.
                xdoc.Load(reader);
            }
            catch (Exception e)
            {
                _errorMsg = "Loading XML : " + e.Message;
                reader.Close();
                strreader.Close();
                return null;
            }

            // This guard covers a document with no root element before its Name is read.
            if (xdoc.DocumentElement == null)
            {
                _errorMsg = "Loading XML : DocumentElement is null.";
                reader.Close();
                strreader.Close();
                return null;
            }

            // The comparison is case-sensitive and needs an exact match, so a root named
            // "actionrequests" is rejected.
            if (!xdoc.DocumentElement.Name.Equals("ActionRequests"))
            {
                _errorMsg = "Loading XML : No 'ActionRequests' tag";
                reader.Close();
                strreader.Close();
                return null;
            }

            XmlNodeList nodelist = xdoc.DocumentElement.ChildNodes;
            // This counts every child node, not only ActionRequest elements. A root whose only
            // children are other elements passes this check and is caught later by the empty-list
            // check.
            if (nodelist.Count <= 0)
            {
                _errorMsg = "Loading XML : No child nodes in 'ActionRequests'.";
                reader.Close();
                strreader.Close();
                return null;
            }

            //ret
            List<ActionRequest> actionReqList = new List<ActionRequest>();

            // These three strings are reset for each ActionRequest, so a request without one of
            // the elements never inherits the value from the request before it.
            String dstString = String.Empty;
            String actIDString = String.Empty;
            String actString = String.Empty;

            // strarr is shared by the FileList and Backup Category splitting. Each use assigns it
            // again before reading it, so no value carries over between them.
            string[] strarr;
            string fileName;
            // Built after each request's children are read, as Destination + ';' + Action, both
            // upper-cased. For example, "device/music" with "list" gives "DEVICE/MUSIC;LIST",
            // which resolves to DEVICE_MUSIC_LIST.
            string fullKey = String.Empty;
            // Only spaces, carriage returns and line feeds are trimmed from FileList entries. Tabs
            // or other whitespace stay part of the file name.
            string strtrim = " \r\n";
            // TryGetValue sets its out argument to the enum's default on a miss. The ternary when
            // adding each request substitutes INVALID explicitly, whatever numeric value INVALID
            // has.
            BATDestination dst = BATDestination.INVALID;
            BATAction act = BATAction.INVALID;

            // Children of the root with any other element name are skipped without a message, so
            // stray elements do not stop the remaining requests from being parsed.
            foreach (XmlNode reqNode in nodelist)
            {
                if (!reqNode.Name.Equals("ActionRequest"))
                    continue;

                dstString = String.Empty;
                actIDString = String.Empty;
                actString = String.Empty;

                // A fresh RequestParameter is made for each request, so files and blocks never
                // leak from one request into the next.
                RequestParameter param = new RequestParameter();

                // Element names are matched case-sensitively, and names not listed are ignored. If
                // an element repeats, later Destination, ActionID or Action values overwrite
                // earlier ones.
                foreach (XmlElement info in reqNode.ChildNodes)
                {
                    switch (info.Name)
                    {
                        case "Destination":
                            // Upper-cased so that the lookup in _dicDestination and the composite
                            // action key ignore the case used in the XML.
                            dstString = info.InnerText.ToUpper();
                            break;
                        case "ActionID":
                            // ActionID is kept exactly as written, with no case change or lookup,
                            // and is handed to ActionRequest unchanged.
                            actIDString = info.InnerText;
                            break;
                        case "Action":
                            // Upper-cased for the same reason as Destination, because _dicAction
                            // keys are written in upper case.
                            actString = info.InnerText.ToUpper();
                            break;
                        case "Parameter":
                            foreach (XmlElement paraInfo in info.ChildNodes)
                            {
                                switch (paraInfo.Name)
                                {
                                    case "File":
                                        // A File element adds its text unchanged, with no trimming
                                        // or splitting, so a name containing ';' stays one entry.
                                        // Repeated File elements append in document order.
                                        param.FileList.Add(paraInfo.InnerText);
                                        break;
                                    case "FileList":
                                        // For example, " a.mp3 ;\r\nb.mp3;;" splits into four
                                        // pieces, trims to "a.mp3", "b.mp3" and two empty strings,
                                        // and adds only the first two.
                                        strarr = paraInfo.InnerText.Split(_semicolon);
                                        foreach (string splitText in strarr)
                                        {
                                            fileName = splitText.Trim(strtrim.ToCharArray());
                                            // Skipping empties means a trailing separator or a
                                            // blank line in the list adds no empty file name.
                                            if (!String.IsNullOrEmpty(fileName))
                                                param.FileList.Add(fileName);
                                        }
                                        break;
                                    case "Folder":
                                        // Folder, Playlist and LogFilePath are single values, so
                                        // when an element repeats, the last one wins.
                                        param.Folder = paraInfo.InnerText;
                                        break;
                                    case "Playlist":
                                        param.Playlist = paraInfo.InnerText;
                                        break;
                                    case "LogFilePath":
                                        param.LogFilePath = paraInfo.InnerText;
                                        break;
									case "Video":
										// Each Video element replaces any earlier Video block in
										// this request. Sub-elements that are missing leave their
										// properties at whatever the new object starts with.
										param.Video = new VideoRequestParameter();

										foreach (XmlElement videoInfo in paraInfo.ChildNodes)
										{
											switch (videoInfo.Name)
											{
												// All video settings are copied as raw text, with no
												// validation or conversion here.
												case "SourcePath":
													param.Video.SourcePath = videoInfo.InnerText;
													break;
												case "TargetPath":
													param.Video.TargetPath = videoInfo.InnerText;
													break;
												case "Format":
													param.Video.Format = videoInfo.InnerText;
													break;
												case "Resolution":
													param.Video.Resolution = videoInfo.InnerText;
													break;
												case "BitRate":
													param.Video.BitRate = videoInfo.InnerText;
													break;
												case "FrameRate":
													param.Video.FrameRate = videoInfo.InnerText;
													break;
											}
										}
										break;
                                    case "Ebook":
                                        // Like Video, a repeated Ebook element discards the block
                                        // built by the earlier one. ImageFile is its only
                                        // recognised child.
                                        param.Ebook = new EbookRequestParameter();
                                        foreach (XmlElement ebookInfo in paraInfo.ChildNodes)
                                        {
                                            switch (ebookInfo.Name)
                                            { 
                                                case "ImageFile":
                                                    param.Ebook.ImageFile = ebookInfo.InnerText;
                                                    break;
                                            }
                                        }
                                        break;

                                    case "Sync":
                                        // A new SyncRequestParameter is created for each Sync
                                        // element, so only the last Sync block in a request is
                                        // kept.
                                        param.Sync = new SyncRequestParameter();
                                        foreach (XmlElement syncInfo in paraInfo.ChildNodes)
                                        {
                                            switch (syncInfo.Name)
                                            {
                                                case "SyncOnOff":
                                                    // Any casing of "true" gives true, and every other
                                                    // text, including "1" or "yes", gives false.
                                                    param.Sync.AutoSyncOnOff = (syncInfo.InnerText.ToUpper() == Boolean.TrueString.ToUpper());
                                                    break;

                                                case "SyncType":
                                                    // The value is checked against the list in upper
                                                    // case, but the original text is stored. For
                                                    // example, "Music" is kept as "Music". A value not
                                                    // in the list leaves SyncType unset instead of
                                                    // raising an error.
                                                    switch (syncInfo.InnerText.ToUpper())
                                                    { 
                                                        case "CONTACTS":
                                                        case "CALENDAR":
                                                        case "TASK":
                                                        case "MEMO":
                                                        case "MUSIC":
                                                        case "PHOTO":
                                                        case "VIDEO":
                                                        case "EBOOK":
                                                        case "PODCAST":
                                                            param.Sync.SyncType = syncInfo.InnerText;
                                                            break;
                                                    }
                                                    break;

                                                case "SyncProvider":
                                                    // Provider, folder, account and source values are
                                                    // stored as raw text, with no check against any
                                                    // list.
                                                    param.Sync.SyncProvider = syncInfo.InnerText;
                                                    break;

                                                case "SyncFolder":
                                                    param.Sync.SyncFolder = syncInfo.InnerText;
                                                    break;

                                                case "GroupSyncOption":
                                                    // Parsed like SyncOnOff: only a case-insensitive
                                                    // "true" gives true.
                                                    param.Sync.GroupSyncOption = (syncInfo.InnerText.ToUpper() == Boolean.TrueString.ToUpper());
                                                    break;

                                                case "AccountID":
                                                    param.Sync.AccountID = syncInfo.InnerText;
                                                    break;

                                                case "AccountPassword":
                                                    param.Sync.AccountPassword = syncInfo.InnerText;
                                                    break;
                                                
                                                case "MultimediaSyncSource":
                                                    param.Sync.MuitimediaSyncSource = syncInfo.InnerText;
                                                    break;
                                            }
                                        }
                                        break;

                                    case "Contacts":
                                        // A repeated Contacts element replaces the earlier block.
                                        // Password is kept as raw text, and SIM follows the same
                                        // "true" rule as the Sync flags.
                                        param.Contact = new ContactRequestParameter();
                                        foreach (XmlElement contactInfo in paraInfo.ChildNodes)
                                        {
                                            switch (contactInfo.Name)
                                            {
                                                case "Password":
                                                    param.Contact.Password = contactInfo.InnerText;
                                                    break;
                                                case "SIM":
                                                    // For example, "TRUE" or "True" sets SIM to true,
                                                    // while an empty or missing SIM element leaves it at
                                                    // its initial value.
                                                    param.Contact.SIM = (contactInfo.InnerText.ToUpper() == Boolean.TrueString.ToUpper());
                                                    break;
                                            }
                                        }
                                        break;

                                    case "Backup":
                                        // A repeated Backup element replaces the earlier block, so
                                        // categories from separate Backup elements are not merged.
                                        param.Backup = new BackupRequestParameter();
                                        foreach (XmlElement backupInfo in paraInfo.ChildNodes)
                                        {
                                            switch (backupInfo.Name)
                                            { 
                                                case "Category":
                                                    // Categories are separated by '/' and are not
                                                    // trimmed, so "CONTACTS/ PHOTO" keeps only
                                                    // "CONTACTS", because " PHOTO" with its leading
                                                    // space does not match the list.
                                                    strarr = backupInfo.InnerText.Split('/');
                                                    foreach (string s in strarr)
                                                    {
                                                        // Each piece is upper-cased only for comparison. For
                                                        // example, "Contacts/Photo/Foo" adds "Contacts" and
                                                        // "Photo" and drops "Foo". Duplicates such as
                                                        // "MUSIC/MUSIC" are both added.
                                                        switch (s.ToUpper())
                                                        { 
                                                            case "CONTACTS":
                                                            case "CALENDAR":
                                                            case "TASK":
                                                            case "MESSAGE":
                                                            case "CALLLOG":
                                                            case "PENMEMO":
                                                            case "MINIDIARY":
                                                            case "APP.ALL":
                                                            case "APP.NATIVE":
                                                            case "APP.JAVA":
                                                            case "APP.WIDGET":
                                                            case "MUSIC":
                                                            case "PHOTO":
                                                            case "VIDEO":
                                                            case "EBOOK":
                                                            case "CONFIGURATION":
                                                            case "NETWORK":
                                                            case "NAVIGATION":
                                                            case "EMAILACCOUNT":
                                                            case "MISCACCOUNT":
                                                                // The piece is stored in its original case, so later
                                                                // code comparing categories must allow for mixed
                                                                // case.
                                                                param.Backup.Category.Add(s);
                                                                break;
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                        break;

                                    case "Common":
                                        {
                                            // A repeated Common element replaces the earlier
                                            // block. KeyCode is the only child it reads.
                                            param.Common = new CommonRequestParameter();
                                            foreach (XmlElement commonInfo in paraInfo.ChildNodes)
                                            {
                                                switch (commonInfo.Name)
                                                {
                                                    case "KeyCode":
                                                        if (commonInfo.InnerText != null)
                                                        {
                                                            // KeyCode is passed as an out argument, so the
                                                            // result lands directly in that field. An unknown
                                                            // name such as "FOO" sets it to 0, because
                                                            // TryGetValue writes the default on a miss. A valid
                                                            // name such as "f5" upper-cases to "F5" and resolves
                                                            // to 0x74.
                                                            _dicKeyCode.TryGetValue(commonInfo.InnerText.ToUpper(), out param.Common.KeyCode);
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                }

                //fullKey
                fullKey = String.Format("{0}{1}{2}", dstString, _semicolon, actString);

                //ActionRequest
                actionReqList.Add(new ActionRequest(_dicDestination.TryGetValue(dstString, out dst) ? dst : BATDestination.INVALID,
                                                    actIDString,
                                                    _dicAction.TryGetValue(fullKey, out act) ? act : BATAction.INVALID,
                                                    param));
            }

            // Reached when the root had children but none named ActionRequest. An empty list is
            // returned rather than null, so callers can tell a load failure (null) from a document
            // with no requests.
            if (actionReqList.Count == 0)
            {
                _errorMsg = "Loading XML : No action requests.";
            }

            // The XmlReader is closed before the StringReader it reads from, the same order the
            // failure branches use.
            reader.Close();
            strreader.Close();

            // Entries may carry INVALID destinations or actions when names do not match the
            // tables. They are still returned, so the caller must check each request before acting
            // on it.
            return actionReqList;
        }
    }
}
