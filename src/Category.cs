using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class Category
{
    public Sprite categoryImage;
}

/// <summary>
/// A category as shipped with the game: its image and its questions.
/// </summary>
[System.Serializable]
public class DefaultCategory
{
    public Category category;

    public List<Question> questions;
}
