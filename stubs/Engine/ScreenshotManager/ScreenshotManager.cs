// Stand-in for the ScreenshotManager plugin (saves a screenshot to the photo album): no renderer, so it saves a blank PNG.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class ScreenshotManager
{
    public static event Action ScreenshotFinishedSaving;
    // Host API: full path of the last file Save wrote (null after Host.Reset).
    public static string LastSavedPath;

    static ScreenshotManager() { Host.Resetting += () => { ScreenshotFinishedSaving = null; LastSavedPath = null; }; }

    // Waits for the end of the frame, writes persistentDataPath/albumName/fileName[-date].png, then raises the event.
    public static IEnumerator Save(string fileName, string albumName, bool includeDate)
    {
        yield return new WaitForEndOfFrame();
        string dir = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(dir);
        string name = fileName + (includeDate ? DateTime.Now.ToString("-yyyy-MM-dd-HH-mm-ss") : "") + ".png";
        LastSavedPath = Path.Combine(dir, name);
        File.WriteAllBytes(LastSavedPath, BlankPng());
        var h = ScreenshotFinishedSaving;
        if (h != null) h();
    }

    // A valid 1x1 opaque black RGB PNG: signature, IHDR, IDAT (zlib of one filtered scanline), IEND.
    internal static byte[] BlankPng()
    {
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
        Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 2, 0, 0, 0 });
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(new byte[4], 0, 4);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var body = new byte[4 + data.Length];
        for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
        Array.Copy(data, 0, body, 4, data.Length);
        Int(s, (uint)data.Length);
        s.Write(body, 0, body.Length);
        Int(s, Crc(body));
    }

    static void Int(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

    static uint Crc(byte[] b)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte x in b)
        {
            c ^= x;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return ~c;
    }
}
