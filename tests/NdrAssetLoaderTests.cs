/*
 * Checks the asset loader against resources written to the test cache. Text and textures come from
 * a resource's SOURCE_FILE, and asset bundles list one asset per "Type Name" line. Failures arrive
 * through the callback instead of as exceptions. Each callback runs before the load call returns,
 * so its result is read straight after.
 */
using nd.Weather.Common;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace WeatherModule.Tests
{
    public class NdrAssetLoaderTests : WeatherTest
    {
        [Fact]
        public void LoadsTheTextTextureAndBundleOfAResource()
        {
            string id = NewId();
            Put(id, "SOURCE_FILE", "Material SkyMaterial\nShader SkyShader");
            Put(id, "", "Material OwnFolderMaterial");
            var loader = new NdrAssetLoader();

            AsyncResult<string> text = null;
            loader.LoadText(id, result => text = result);
            Assert.Equal("Material SkyMaterial\nShader SkyShader", text.Object);

            AsyncResult<Texture2D> texture = null;
            loader.LoadTexture(id, result => texture = result);
            // The texture is built from the same bytes as the text.
            Assert.Equal(Encoding.UTF8.GetBytes(text.Object), texture.Object.imageBytes);

            // Material is one of the types looked up in the resource's own folder; others in SOURCE_FILE.
            AsyncResult<Material[]> materials = null;
            loader.LoadAssetBundle<Material>(id, result => materials = result);
            Assert.Equal("OwnFolderMaterial", Assert.Single(materials.Object).name);

            AsyncResult<UnityEngine.Object[]> assets = null;
            loader.LoadAssetBundle<UnityEngine.Object>(id, result => assets = result);
            // Asking for the base object type reads SOURCE_FILE, which gives both listed assets in
            // their listed order.
            Assert.Equal(new[] { "SkyMaterial", "SkyShader" }, assets.Object.Select(asset => asset.name));
        }

        [Fact]
        public void AMissingResourceFailsThroughTheCallback_AndNoIdThrows()
        {
            var loader = new NdrAssetLoader();

            AsyncResult<string> text = null;
            loader.LoadText(NewId(), result => text = result);
            // A missing resource reports failure with a non-empty message instead of throwing.
            Assert.False(text.IsSuccess);
            Assert.NotEmpty(text.ErrorMsg);
            AsyncResult<Texture2D> texture = null;
            loader.LoadTexture(NewId(), result => texture = result);
            Assert.False(texture.IsSuccess);
            AsyncResult<Shader[]> shaders = null;
            loader.LoadAssetBundle<Shader>(NewId(), result => shaders = result);
            Assert.False(shaders.IsSuccess);

            // Argument checks come before any lookup: null throws ArgumentNullException and an
            // empty id throws ArgumentException.
            Assert.Throws<ArgumentNullException>(() => loader.LoadText(null, null));
            Assert.Throws<ArgumentException>(() => loader.LoadAssetBundle<Shader>("", null));
        }
    }
}
