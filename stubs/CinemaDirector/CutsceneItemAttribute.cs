// Stands in for Cinema Director's CutsceneItemAttribute and CutsceneItemGenre: the label, category
// and kinds of track that a cutscene item class declares for the editor.
using System;

namespace CinemaDirector
{
    public enum CutsceneItemGenre
    {
        GlobalItem,
        ActorItem,
        CharacterItem,
        AudioClipItem,
        MecanimItem,
        TransformItem
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CutsceneItemAttribute : Attribute
    {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
            Category = category;
            Label = label;
            Genres = genres;
        }

        public CutsceneItemAttribute(string category, string label, Type pairedObject, params CutsceneItemGenre[] genres)
            : this(category, label, genres)
        {
            PairedObject = pairedObject;
        }

        public string Category { get; private set; }

        public string Label { get; private set; }

        public Type PairedObject { get; private set; }

        public CutsceneItemGenre[] Genres { get; private set; }
    }
}
