// Property editor UI of the YouTubePropertyEditor: a text box for the video URL or id.
export default class SysafenYouTube extends HTMLElement {
    #input = document.createElement('uui-input');

    constructor() {
        super();
        this.#input.label = 'YouTube';
        this.#input.placeholder = 'YouTube URL or video id';
        // The property listens for change on this element only, so the input's own events stay inside.
        this.#input.addEventListener('change', (e) => e.stopPropagation());
        this.#input.addEventListener('input', (e) => {
            e.stopPropagation();
            this.dispatchEvent(new Event('change'));
        });
    }

    get value() {
        return this.#input.value ?? '';
    }

    set value(value) {
        this.#input.value = value ?? '';
    }

    config;

    connectedCallback() {
        if (!this.#input.isConnected) this.append(this.#input);
    }
}

customElements.define('sysafen-youtube', SysafenYouTube);
