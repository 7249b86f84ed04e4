// Applies the chosen theme as the html class theme-light, theme-dark or theme-auto and keeps it
// in the "theme" cookie for data-expiration-days days.
(function () {
    var switcher = document.getElementById('theme-switcher');
    if (!switcher) return;
    var html = document.documentElement;
    html.classList.add('theme-' + switcher.getAttribute('data-theme-current'));
    switcher.querySelectorAll('[data-theme]').forEach(function (anchor) {
        anchor.addEventListener('click', function (e) {
            e.preventDefault();
            var theme = anchor.getAttribute('data-theme');
            document.cookie = 'theme=' + theme + '; path=/; max-age=' + (switcher.getAttribute('data-expiration-days') * 86400) + '; samesite=lax';
            html.classList.remove('theme-light', 'theme-dark', 'theme-auto');
            html.classList.add('theme-' + theme);
        });
    });
})();
