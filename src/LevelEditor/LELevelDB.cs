/*
 * Keeps level-editor data as files under Unity's persistent data path. Each level's JSON config
 * (.conf) and metadata (.meta) go in a Levels folder, and its JPEG snapshot goes in a Snapshots
 * folder, each named by the integer level id. A preferences file sits at the base folder. Folder
 * paths are resolved and created lazily on first access, so any call, even a pure existence check,
 * may create directories. Parsed metadata is held in an in-memory dictionary: reads fill it, and
 * metadata writes, copies and deletes evict from it.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using System.IO;
using QuabeRex;

namespace LevelEditor {

    public class LELevelDB {
        /// <summary>
        /// Parsed metadata keyed by level id; while an entry is present, reads and existence checks
        /// answer from it without touching the disk.
        /// </summary>
        Dictionary<int, MTJSONObject> _metaDataCache;

        public LELevelDB() {
            _metaDataCache = new Dictionary<int, MTJSONObject>();
        }


        string _basePath = null;
        /// <summary>
        /// Computed and created once, then cached; levelsPath and snapshotsPath build on it, so it
        /// also ensures the parent folder exists.
        /// </summary>
        string basePath {
            get {
                if (_basePath == null) {
                    _basePath = Path.Combine(Application.persistentDataPath, "LevelEditor");
                    if (!Directory.Exists(_basePath)) {
                        Directory.CreateDirectory(_basePath);
                    }
                }
                return _basePath;
            }
        }

        string _levelsPath = null;
        string levelsPath {
            get {
                if (_levelsPath == null) {
                    _levelsPath = Path.Combine(basePath, "Versions/Current/Levels");
                    if (!Directory.Exists(_levelsPath)) {
                        Directory.CreateDirectory(_levelsPath);
                    }
                }
                return _levelsPath;
            }
        }

        string _snapshotsPath = null;
        string snapshotsPath {
            get {
                if (_snapshotsPath == null) {
                    _snapshotsPath = Path.Combine(basePath, "Versions/Current/Snapshots");
                    if (!Directory.Exists(_snapshotsPath)) {
                        Directory.CreateDirectory(_snapshotsPath);
                    }
                }
                return _snapshotsPath;
            }
        }

        public MTJSONObject ReadPrefs() {
            var path = Path.Combine(basePath, "preferences.dat");
            var text = FileUtil.ReadAllText(path);
            return MTJSON.Deserialize(text);
        }

        public void WritePrefs(MTJSONObject data) {
            var path = Path.Combine(basePath, "preferences.dat");
            var text = MTJSON.Serialize(data);
            FileUtil.WriteAllText(path, text);
        }


        public int[] GetAllLevelIds() {
            // Only ids whose file name parses as an int are kept and sorted numerically, e.g.
            // "10.conf", "3.conf" and "draft.conf" give [3, 10].
            var files = Directory.GetFiles(levelsPath, "*.conf");
            var intFiles = new List<int>(files.Length);
            for (int i = 0, cnt = files.Length; i < cnt; i++) {
                var file = Path.GetFileNameWithoutExtension(files[i]);
                int id = 0;
                if (int.TryParse(file, out id)) {
                    intFiles.Add(id);
                }
            }
            intFiles.Sort();
            return intFiles.ToArray();
        }

        public int GetFirstLevelId() {
            var files = GetAllLevelIds();
            // Returns 0 when no numeric .conf exists, so a caller cannot tell this apart from a
            // real level 0.
            if (files.Length > 0) {
                return files[0];
            }
            return 0;
        }

        public bool IsEmpty() {
            // Counts every .conf regardless of name, so this can be false while GetAllLevelIds
            // returns an empty array.
            var files = Directory.GetFiles(levelsPath, "*.conf");
            return files.Length == 0;
        }

        public bool HasLevelData(int level) {
            var path = Path.Combine(levelsPath, level + ".conf");
            return File.Exists(path);
        }

        public bool HasLevelSnapshot(int level) {
            var path = Path.Combine(snapshotsPath, level + ".jpg");
            return File.Exists(path);
        }

        public bool HasLevelMetaData(int level) {
            // A cached entry answers true even if the .meta file has since been removed by other
            // means.
            if (_metaDataCache.ContainsKey(level)) {
                return true;
            }
            var path = Path.Combine(levelsPath, level + ".meta");
            return File.Exists(path);
        }

        public string ReadLevelDataString(int level) {
            var path = Path.Combine(levelsPath, level + ".conf");
            return FileUtil.ReadAllText(path);
        }

        public MTJSONObject ReadLevelData(int level) {
            var text = ReadLevelDataString(level);
            return MTJSON.Deserialize(text);
        }

        public Sprite ReadLevelSnapshot(int level) {
            var path = Path.Combine(snapshotsPath, level + ".jpg");
            var data = FileUtil.ReadAllBytes(path);
            Texture2D texture = null;
            // A null read gets a white texture from AssetManager instead, so a Sprite is returned
            // either way.
            if (data != null) {
                // Created at 1x1; LoadImage resizes the texture to the decoded JPEG, which is why
                // the sprite rect below reads width and height afterward.
                texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                texture.anisoLevel = 0;
                texture.LoadImage(data);
            }
            else {
                texture = AssetManager.GetSmallTexture(Color.white);
            }
            // The sprite covers the whole texture with its pivot at the center.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public MTJSONObject ReadLevelMetaData(int level, bool cache = true) {
            MTJSONObject metaData = null;
            // A cache hit returns the same object every time, so callers that modify it change the
            // cached copy as well.
            if (_metaDataCache.TryGetValue(level, out metaData)) {
                return metaData;
            }
            var path = Path.Combine(levelsPath, level + ".meta");
            var text = FileUtil.ReadAllText(path);
            metaData = MTJSON.Deserialize(text);
            // Only a successful parse is cached, so a failed or empty read is retried from disk on
            // the next call.
            if (metaData != null) {
                _metaDataCache.Add(level, metaData);
            }
            return metaData;
        }

        public byte[] ReadLevelDataBytes(int level) {
            var path = Path.Combine(levelsPath, level + ".conf");
            return FileUtil.ReadAllBytes(path);
        }

        public byte[] ReadLevelSnapshotBytes(int level) {
            var path = Path.Combine(snapshotsPath, level + ".jpg");
            return FileUtil.ReadAllBytes(path);
        }

        public bool WriteLevelData(int level, MTJSONObject data) {
            var text = MTJSON.Serialize(data);
            var path = Path.Combine(levelsPath, level + ".conf");
            return FileUtil.WriteAllText(path, text);
        }

        public bool WriteLevelMetaData(int level, MTJSONObject data) {
            var text = MTJSON.Serialize(data);
            var path = Path.Combine(levelsPath, level + ".meta");
            var written = FileUtil.WriteAllText(path, text);
            if (written) {
                MTJSONObject cachedMetaData = null;
                // The entry is dropped only when the written object is a different instance from
                // the cached one. If the caller edited the cached object and wrote it back, the
                // cache already matches the file and is kept.
                if (_metaDataCache.TryGetValue(level, out cachedMetaData) && cachedMetaData != data) {
                    _metaDataCache.Remove(level);
                }
            }
            return written;
        }

        public bool WriteLevelDataBytes(int level, byte[] dataContents) {
            var path = Path.Combine(levelsPath, level + ".conf");
            return FileUtil.WriteAllBytes(path, dataContents);
        }

        public bool WriteLevelSnapshot(int level, byte[] dataContents) {
            var path = Path.Combine(snapshotsPath, level + ".jpg");
            return FileUtil.WriteAllBytes(path, dataContents);
        }

        public string GetLevelDataMD5(int level) {
            var data = ReadLevelDataString(level);
            // Null or empty text yields null rather than a hash of nothing.
            if (string.IsNullOrEmpty(data)) return null;
            return QuasaNor.Md5Sum(data);
        }

        public bool CopyLevel(int fromLevel, int toLevel, bool includeMetaData = false) {
            // Copying onto itself is refused before any file is touched.
            if (fromLevel == toLevel) {
                return false;
            }
            var didCopy = false;
            var path = Path.Combine(levelsPath, fromLevel + ".conf");
            if (File.Exists(path)) {
                var copyPath = Path.Combine(levelsPath, toLevel + ".conf");
                // Existing target files are overwritten; didCopy turns true if any one of the
                // files was copied.
                File.Copy(path, copyPath, true);
                didCopy = true;
            }
            var snapPath = Path.Combine(snapshotsPath, fromLevel + ".jpg");
            if (File.Exists(snapPath)) {
                var copySnapPath = Path.Combine(snapshotsPath, toLevel + ".jpg");
                File.Copy(snapPath, copySnapPath, true);
                didCopy = true;
            }
            // Without includeMetaData the target keeps its own .meta file and cache entry
            // untouched.
            if (includeMetaData) {
                var metaPath = Path.Combine(levelsPath, fromLevel + ".meta");
                if (File.Exists(metaPath)) {
                    var copyMetaPath = Path.Combine(levelsPath, toLevel + ".meta");
                    File.Copy(metaPath, copyMetaPath, true);
                    didCopy = true;
                }
                // The target's cache entry is evicted even when the source had no .meta, so the
                // next read reloads whatever .meta file the target already has.
                if (_metaDataCache.ContainsKey(toLevel)) {
                    _metaDataCache.Remove(toLevel);
                }
            }
            return didCopy;
        }

        public bool DeleteLevel(int level) {
            var deleted = false;
            var path = Path.Combine(levelsPath, level + ".conf");
            // Each of the three files is removed independently, and the result is true if any of
            // them existed.
            if (File.Exists(path)) {
                File.Delete(path);
                deleted = true;
            }
            var snapPath = Path.Combine(snapshotsPath, level + ".jpg");
            if (File.Exists(snapPath)) {
                File.Delete(snapPath);
                deleted = true;
            }
            var metaPath = Path.Combine(levelsPath, level + ".meta");
            if (File.Exists(metaPath)) {
                File.Delete(metaPath);
                deleted = true;
            }
            // The cache entry is evicted even when no files were found, so no stale metadata
            // outlives the level.
            if (_metaDataCache.ContainsKey(level)) {
                _metaDataCache.Remove(level);
            }
            return deleted;
        }
    }
}
