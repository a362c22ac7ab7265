/*
 * Two small JSON models that ShopController passes around. A ShopProductRef names a quantity of
 * one product by category and product id, and UnlockMultipleShopProducts reads these. An
 * OfferedProduct holds the product that was given and how many of it, and UnlockShopProduct
 * resolves with one.
 */
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A quantity of one product of a category, as rewards name it.
    /// </summary>
    public class ShopProductRef : JSONBasedClass
    {
        public string CategoryId { get; private set; }
        public string ProductId { get; private set; }
        public int Quantity { get; private set; }

        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            ProductId = json["product_id"];
            Quantity = json["quantity"];
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject { { "category_id", CategoryId }, { "product_id", ProductId }, { "quantity", Quantity } };
        }
    }

    /// <summary>
    /// A product given to the player and how many of it.
    /// </summary>
    public class OfferedProduct : JSONBasedClass
    {
        public OfferedProduct() { }

        /// <summary>
        /// ShopController.UnlockShopProduct passes the product it found and the amount it added.
        /// </summary>
        public OfferedProduct(ShopProduct product, int quantity)
        {
            Product = product;
            Quantity = quantity;
        }

        public ShopProduct Product { get; private set; }
        public int Quantity { get; private set; }

        public override void Init(JSONObject json)
        {
            // The product is built without a category, so its CategoryId comes from the JSON's
            // "category_id" and its Category stays null.
            Product = new ShopProduct(json["product"].AsObject, null);
            Quantity = json["quantity"];
        }

        public override JSONObject ToJSON()
        {
            // ShopProduct.ToJSON writes "category_id", so an OfferedProduct read back by Init
            // keeps its CategoryId.
            return new JSONObject { { "product", Product.ToJSON() }, { "quantity", Quantity } };
        }
    }
}
