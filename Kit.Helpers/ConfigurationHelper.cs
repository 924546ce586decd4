/*
 * Reads connection strings, settings, sections and bound objects from an IConfiguration,
 * optionally under a fixed prefix joined with ":", the configuration key path separator. Required
 * reads throw when the value is missing or blank, and optional reads fall back quietly.
 */
using Microsoft.Extensions.Configuration;

namespace Kit.Helpers
{
    public class ConfigurationHelper
    {
        readonly string _prefix;
        readonly IConfiguration _configuration;

        public ConfigurationHelper(IConfiguration configuration) : this(configuration, string.Empty) { }

        public ConfigurationHelper(IConfiguration configuration, string prefix)
        {
            _configuration = configuration;
            _prefix = prefix;
        }

        private string CreateKey(string itemKey)
        {
            // With prefix "Shop" the key "Main" becomes "Shop:Main"; a null or empty prefix leaves
            // the key unchanged.
            return string.IsNullOrEmpty(_prefix) ? itemKey.ToString() : _prefix + ":" + itemKey;
        }

        public string GetConnectionString(string name, bool required = true)
        {
            var prefixedKey = CreateKey(name);
            // GetConnectionString looks under the ConnectionStrings section, so "Shop:Main" reads
            // ConnectionStrings:Shop:Main.
            var result = _configuration.GetConnectionString(prefixedKey);
            if (required)
            {
                // A null or whitespace-only result throws ArgumentNullException whose message
                // names the key. With required false, a missing string comes back null.
                Check.StringArgumentIsNotNullOrEmpty(result, null, "connection string not set in config. name=" + prefixedKey);
            }
            return result;
        }

        public string GetAppSettingValue(object settingsItemKey, bool required = true, string defaultValue = null)
        {
            // A null key becomes the empty string before the prefix is added.
            var itemKey = settingsItemKey?.ToString() ?? string.Empty;
            var prefixedKey = CreateKey(itemKey);

            // defaultValue applies only when the key is absent. An empty configured value is kept,
            // and it then fails the required check.
            var result = _configuration[prefixedKey] ?? defaultValue;

            if (required && string.IsNullOrWhiteSpace(result))
            {
                throw new Exception(prefixedKey + " not set in appSettings section");
            }

            // With required false, a missing key and no default return the empty string, never
            // null.
            return result ?? string.Empty;
        }

        public IConfigurationSection GetSection(string name, bool required = true)
        {
            var itemKey = name.ToString();
            var prefixedKey = CreateKey(itemKey);
            if (required)
            {
                // GetRequiredSection throws when the section does not exist.
                return _configuration.GetRequiredSection(prefixedKey);
            }
            else
            {
                return _configuration.GetSection(prefixedKey);
            }
        }

        public TEntity Get<TEntity>(string name)
        {
            var itemKey = name.ToString();
            var prefixedKey = CreateKey(itemKey);

            var section = _configuration.GetSection(prefixedKey);

            // No required check is made here, unlike GetSection.
            return section.Get<TEntity>();
        }
    }
}
